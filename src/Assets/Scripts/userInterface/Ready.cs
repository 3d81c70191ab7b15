using UnityEngine;

//==============================================================
// Attached : ready button of the lobby (LobbyMenu.ReadyButton, shown to non master clients)
// Description : Clicking sends FunctionName to EventReceiver (LobbyMenu.OnToggleReady), which tells the LobbySystem;
//               the button then stays pressed while the local player is ready
//==============================================================
public class Ready : UIButtonClickEvent
{
	/// <summary>
	/// Only the pressed look; readiness itself is kept by LobbySystem, set from
	/// LobbyMenu.OnToggleReady.
	/// </summary>
	public void ChangeReadiness(bool _ready)
	{
		PressVisual(_ready);
	}
}
