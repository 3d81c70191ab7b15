using UnityEngine;

//==============================================================
// Attached : menu buttons that change with the shown menu (ShowLobbyButton.ButtonsList)
// Description : Shows the button of the given ShowLobbyButton.ShownButtonsTypes and hides the others
//==============================================================
public class ChangingButtons : MonoBehaviour
{
	public Transform[] Buttons;

	public void SwitchButton(int _shownButton)
	{
		for (int i = 0; i < Buttons.Length; i++)
			Buttons[i].gameObject.SetActive(i == _shownButton);
	}
}
