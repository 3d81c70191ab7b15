// Stand-in for UnityEngine.Debug (Unity 4 engine); not the real engine. Logs go to the console; lines are not drawn.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object _message) => Console.WriteLine(_message ?? "Null");
		public static void LogWarning(object _message) => Console.Error.WriteLine("Warning: " + (_message ?? "Null"));
		public static void LogError(object _message) => Console.Error.WriteLine("Error: " + (_message ?? "Null"));

		public static void DrawLine(Vector3 _start, Vector3 _end) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration) { }
		public static void Break() => Console.Error.WriteLine("Debug.Break");
	}
}
