// Stand-in for UnityEngine.Application and AsyncOperation (Unity 4 engine); not the real engine. Scenes have no content but what the host builds (Host.Scenes).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying => true;
		public static string loadedLevelName { get; internal set; } = "StartScreen";
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Directory.GetCurrentDirectory();

		// At the end of the current frame, or at once when called outside a frame.
		public static void LoadLevel(string _name)
		{
			int index = Host.LevelNames.IndexOf(_name);
			if (index < 0)
			{
				Host.LevelNames.Add(_name);
				index = Host.LevelNames.Count - 1;
			}
			LoadLevel(index);
		}
		public static void LoadLevel(int _index)
		{
			if (Host.s_inFrame) Host.s_pendingLevel = _index;
			else Host.LoadLevelNow(_index);
		}
		public static AsyncOperation LoadLevelAsync(string _name)
		{
			LoadLevel(_name);
			return new AsyncOperation();
		}

		public static void OpenURL(string _url) => Host.LastOpenedUrl = _url;

		public static void Quit()
		{
			Host.QuitRequested = true;
			PlayerPrefs.Save();
		}
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}
}
