//==============================================================
// Attached : join button of the server browser (enabled by the ServerBrowser while a game is selected)
// Description : Joins the selected game through the ServerBrowser
//==============================================================
public class JoinGame : UIButtonClickEvent
{
	protected override void OnClick()
	{
		if (isEnabled)
			Global.ExternCallManager.ServerBrowser.ConnectToGame();
	}
}
