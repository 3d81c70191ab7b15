using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartScreenLoadsConnection()
	{
		Application.LoadLevel("StartScreen");
		new GameObject("StartScreen").AddComponent<StartScreen>();
		Host.Frame();
		// After one Host.Frame call, the StartScreen component must already have switched the
		// loaded level to Connection.
		Assert.Equal("Connection", Application.loadedLevelName);
	}
}
