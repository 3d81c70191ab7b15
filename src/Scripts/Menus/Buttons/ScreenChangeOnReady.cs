/*
 * A screen-change button that refuses to switch while the local lobby player is ready, and shows a
 * yellow lobby message instead.
 */
using UnityEngine;

public class ScreenChangeOnReady : ScreenChange
{
    public LobbySystem Lobby;
        
    void Awake()
    {
        base.Awake();
        // Replaces any Inspector-assigned Lobby with Global.Lobby.
        Lobby = Global.Lobby;
    }
	
    void Update()
    {
	
    }

    public bool IsLocalPlayerReady()
    {
        // A missing lobby or local player counts as not ready.
        if (Lobby && Lobby.LocalPlayerSystem)
        {
            return Lobby.LocalPlayerSystem.IsReady;
        }
        else
        {
            return false;
        }
    }

    protected override void OnClick()
    {
        if (!IsLocalPlayerReady())
        {
            // Prevent repetitive click
            if (!DisplayedScreens[0].gameObject.activeInHierarchy)
            {
                base.OnClick();
            }
        }
        else if (Lobby)
        {
            // Reached only when the player is ready and a lobby exists.
            Lobby.ShowMessage("You cannot change screen if you are ready", Color.yellow);
        }
    }
}
