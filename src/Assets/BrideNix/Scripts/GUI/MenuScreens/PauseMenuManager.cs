/*
 * Opens and closes the pause menu with Escape, unless NetworkLoadLevel has Escape locked or chat
 * has focus, and closes the options panel first. Opening pause takes focus from the game and
 * closing gives it back, but this is skipped while the docking screen shows. The parameterless
 * methods move between match, pause and options states.
 */
using UnityEngine;

public class PauseMenuManager : MonoBehaviour 
{

    public Transform PauseMenu;
    public Transform OptionsMenu;

    private bool m_pauseMenuIsOpen;
    private bool m_optionsMenuIsOpen;
	
	void Start () 
    {

	}

	void Update () 
    {
        if (NetworkLoadLevel.IsEscapeLocked == false && Input.GetKeyDown(KeyCode.Escape) && NetworkLoadLevel.FocusOnChat == false)
        {
            if (m_optionsMenuIsOpen)
                SetOpenOptions(false);

            // Toggles the menu, so a second Escape returns to the game.
            SetOpenPause(!m_pauseMenuIsOpen);
        }
	}

    private void SetOpenPause(bool _open)
    {
        m_pauseMenuIsOpen = _open;
        PauseMenu.gameObject.SetActive(_open);
        SetGameFocus(!_open);
    }


    private void SetOpenOptions(bool _open)
    {
        m_optionsMenuIsOpen = _open;
        OptionsMenu.gameObject.SetActive(_open);
    }

    private void SetGameFocus(bool _focus)
    {
        if(!Global.HudCamera.DockMenuObj.DockManager.ShowDocking)
            NetworkLoadLevel.SetFocusOnGame(_focus);
        
    }

    private void BackToMatch()
    {
        SetOpenOptions(false);
        SetOpenPause(false);
    }

    private void ShowOptionMenu()
    {
        SetOpenOptions(true);
    }

    private void ShowPauseMenu()
    {
        SetOpenOptions(false);
        SetOpenPause(true);
    }


}
