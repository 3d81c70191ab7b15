// Stand-in for UnityEngine.Screen, QualitySettings and Gizmos (Unity 4 engine): plain state; not the real engine.
namespace UnityEngine
{
	public static class Screen
	{
		// host: the window size (1280x720 unless the host sets it).
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static bool fullScreen { get; set; }

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			lockCursor = fullScreen = false;
			showCursor = true;
		}
	}

	public static class QualitySettings
	{
		static int s_level = 5;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int _index, bool _applyExpensiveChanges = true) { s_level = System.Math.Clamp(_index, 0, names.Length - 1); }
		internal static void Reset() { s_level = 5; }
	}

	public static class Gizmos
	{
		/// <summary>
		/// These draw calls do nothing; in Unity gizmos appear only in the editor's Scene view.
		/// </summary>
		public static void DrawCube(Vector3 _center, Vector3 _size) { }
		public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
		public static void DrawWireSphere(Vector3 _center, float _radius) { }
		public static void DrawLine(Vector3 _from, Vector3 _to) { }
		public static void DrawRay(Vector3 _from, Vector3 _direction) { }
	}
}
