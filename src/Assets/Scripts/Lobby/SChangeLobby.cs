/*
 * Fills the first slot of this object's ScreenChange displayed and hidden lists with the lobby
 * elements transform, but only where a slot is still empty.
 */
using UnityEngine;

public class SChangeLobby : MonoBehaviour {

	// Use this for initialization
    void Awake()
    {
        ScreenChange screenChange = GetComponent<ScreenChange>();
        if (screenChange)
        {
            // Each array needs at least one element, since slot 0 is read directly.
            if (screenChange.DisplayedScreens[0] == null)
            {
                screenChange.DisplayedScreens[0] = Global.Lobby.LobbyVisual.LobbyElements.transform;
            }
            if (screenChange.HidenScreens[0] == null)
            {
                screenChange.HidenScreens[0] = Global.Lobby.LobbyVisual.LobbyElements.transform;
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
