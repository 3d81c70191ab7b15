// The start: plays the engine's part for the first scene (StartScreen) and runs frames
// until the game loads its next level, then prints that level's name.
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Application.LoadLevel("StartScreen");
		new GameObject("StartScreen").AddComponent<StartScreen>();
		for (int frame = 0; frame < 100 && Application.loadedLevelName == "StartScreen"; ++frame)
		{
			Host.Frame();
		}
		System.Console.WriteLine(Application.loadedLevelName);
		return Application.loadedLevelName == "StartScreen" ? 1 : 0;
	}
}
