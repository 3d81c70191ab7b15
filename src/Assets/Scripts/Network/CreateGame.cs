//==============================================================
// Attached : create game button of the server browser
// Description : Asks the ServerBrowser for the game name; once the game is created the ServerBrowser
//               calls SwitchScreen, which changes to the screens of this ScreenChange (the lobby)
//==============================================================
public class CreateGame : ScreenChange
{
	/// <summary>
	/// Does not switch screens itself. The switch waits until ServerBrowser reports the game was
	/// created.
	/// </summary>
	protected override void OnClick()
	{
		if (enabled)
			Global.ExternCallManager.ServerBrowser.CreateGameName(this);
	}

	public void SwitchScreen()
	{
		// Runs the ScreenChange switch that OnClick skipped.
		base.OnClick();
	}
}
