/*
 * A button reaction that keeps a set of ChangingButtons in step with the game state. Each frame it
 * compares the global GameState with the last layout it applied, and on a change tells every
 * ButtonsList entry to switch to the LOBBY or MAINMENU layout. Activation re-applies the current
 * layout.
 */
using UnityEngine;

public class ShowLobbyButton : ButtonReaction
{
    public enum ShownButtonsTypes
    {
        MAINMENU,
        LOBBY,
        LAST
    }

    public ShownButtonsTypes ShownButton;
    public Transform[] ButtonsList;

    void Start()
    {
        // LAST matches neither state, so the first Update always pushes a layout.
        ShownButton = ShownButtonsTypes.LAST;
        // Calls the base Start so button subscription and the MenuManager lookup still happen.
        base.Start();
    }

	// Update is called once per frame
    void Update()
    {
            // Any state other than LOBBY maps to the MAINMENU layout.
            if (Global.LocalGameStatusManager.GameState == GameStatusManager.GameStates.LOBBY)
            {
                if (ShownButton != ShownButtonsTypes.LOBBY)
                {
                    Debug.Log("Show lobby");
                    ShownButton = ShownButtonsTypes.LOBBY;
                    UpdateButtons();
                }
            }
            else if (ShownButton != ShownButtonsTypes.MAINMENU)
            {
                Debug.Log("Show match list");
                ShownButton = ShownButtonsTypes.MAINMENU;
                UpdateButtons();
            }
    }
	
    protected override void Activated(object _sender,System.EventArgs _e)
    {
        base.Activated(_sender, _e);

        UpdateButtons();
    }

    protected void UpdateButtons()
    {
        for (int i=0;i<ButtonsList.Length;i++)
        {
            // The enum is passed as an int, MAINMENU 0 and LOBBY 1; every entry must carry
            // ChangingButtons.
            ButtonsList[i].GetComponent<ChangingButtons>().SwitchButton((int)ShownButton);
        }
    }
}
