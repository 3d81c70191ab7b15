using UnityEngine;

public class SChangeLobby : MonoBehaviour {

	// Use this for initialization
    void Awake()
    {
        ScreenChange mysc = GetComponent<ScreenChange>();
        if (mysc)
        {
            if (mysc.DisplayedScreens[0] == null)
            {
                mysc.DisplayedScreens[0] = Global.Lobby.LobbyVisual.LobbyElements.transform;
            }
            if (mysc.HidenScreens[0] == null)
            {
                mysc.HidenScreens[0] = Global.Lobby.LobbyVisual.LobbyElements.transform;
            }
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
