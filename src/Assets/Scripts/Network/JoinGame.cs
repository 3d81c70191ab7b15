//==============================================================
// Attached : join button of the server browser (enabled by the ServerBrowser while a game is selected)
// Description : Joins the selected game through the ServerBrowser, then hides the server browser and shows
//               the lobby, as the server list's ScreenChange does on a double click
//==============================================================
public class JoinGame : UIButtonClickEvent
{
	protected override void OnClick()
	{
		ServerBrowser browser = Global.ExternCallManager.ServerBrowser;
		// The lobby is shown only when ConnectToGame reports the game was found. Otherwise the
		// browser stays open.
		if (isEnabled && browser.ConnectToGame())
		{
			browser.ServerBrowserElements.gameObject.SetActive(false);
			Global.Lobby.LobbyVisual.LobbyElements.SetActive(true);
		}
	}
}
