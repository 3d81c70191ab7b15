using UnityEngine;

//==============================================================
// Attached : launch button of the lobby (LobbyMenu.LaunchButton, shown to the master client)
// Description : Launches the game through its lobby once every other player is ready
//==============================================================
public class LaunchGame : UIButtonClickEvent
{
	public LobbySystem GameLobby;

	/// <summary>
	/// The master client counts in ConnectedPlayerCount but is never ready. With 4 connected, 3
	/// ready players are enough; alone, 0 &gt;= 0 launches.
	/// </summary>
	protected override void OnClick()
	{
		// The master client does not set itself ready
		if (GameLobby.ReadyPlayerCount >= GameLobby.ConnectedPlayerCount - 1)
			GameLobby.StartLaunchGame();
		else
			GameLobby.ShowMessage("Every player must be ready before launching the game", Color.yellow);
	}
}
