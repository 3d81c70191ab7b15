// Stand-in for UnityEngine.Input (Unity 4 engine): input is what the host sets; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static string s_inputString = "";
		internal static Event s_event;

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get { return s_inputString; } }

		public static bool GetKey(KeyCode _key) { return s_held.Contains(_key); }
		public static bool GetKeyDown(KeyCode _key) { return s_down.Contains(_key); }
		public static bool GetKeyUp(KeyCode _key) { return s_up.Contains(_key); }
		public static bool GetMouseButton(int _button) { return GetKey(KeyCode.Mouse0 + _button); }
		public static bool GetMouseButtonDown(int _button) { return GetKeyDown(KeyCode.Mouse0 + _button); }
		public static float GetAxis(string _name) { float v; return s_axes.TryGetValue(_name, out v) ? v : 0f; }

		// host: press a key (or mouse button): GetKey true until ReleaseKey, GetKeyDown true until the frame ends,
		// Event.current is its KeyDown (MouseDown) event during that frame.
		public static void PressKey(KeyCode _key)
		{
			if (!s_held.Add(_key)) return;
			s_down.Add(_key);
			bool mouse = _key >= KeyCode.Mouse0 && _key <= KeyCode.Mouse6;
			char c = Character(_key);
			if (_key == KeyCode.Backspace) s_inputString += "\b";
			else if (c != '\0') s_inputString += c;
			s_event = new Event(mouse ? EventType.MouseDown : EventType.KeyDown, mouse ? KeyCode.None : _key, mouse ? '\0' : c, mouse ? _key - KeyCode.Mouse0 : 0);
		}

		// host: release a held key (or mouse button): GetKeyUp true until the frame ends.
		public static void ReleaseKey(KeyCode _key)
		{
			if (!s_held.Remove(_key)) return;
			s_up.Add(_key);
			bool mouse = _key >= KeyCode.Mouse0 && _key <= KeyCode.Mouse6;
			s_event = new Event(mouse ? EventType.MouseUp : EventType.KeyUp, mouse ? KeyCode.None : _key, '\0', mouse ? _key - KeyCode.Mouse0 : 0);
		}

		// host: axis value returned by GetAxis until set again ("Mouse X", "Mouse ScrollWheel", joystick axes...).
		public static void SetAxis(string _name, float _value) { s_axes[_name] = _value; }
		// host: mouse button 0..6 down or up (same as PressKey/ReleaseKey of KeyCode.Mouse0 + _button).
		public static void SetMouseButton(int _button, bool _down) { if (_down) PressKey(KeyCode.Mouse0 + _button); else ReleaseKey(KeyCode.Mouse0 + _button); }
		// host: mouse position in screen pixels (origin bottom-left).
		public static void SetMousePosition(Vector3 _position) { mousePosition = _position; }

		// Called by the frame loop at the end of each frame.
		internal static void NextFrame()
		{
			s_down.Clear();
			s_up.Clear();
			s_inputString = "";
			s_event = null;
		}

		// Called by Host.Reset; also resets the other host-set engine state (screen, GUI, physics, network, quality).
		internal static void Reset()
		{
			NextFrame();
			s_held.Clear();
			s_axes.Clear();
			mousePosition = Vector3.zero;
			Screen.Reset();
			QualitySettings.Reset();
			GUI.Reset();
			Physics.Reset();
			Network.Reset();
		}

		static char Character(KeyCode _key)
		{
			int v = (int)_key;
			if (_key == KeyCode.Return || _key == KeyCode.KeypadEnter) return '\n';
			if (_key >= KeyCode.Keypad0 && _key <= KeyCode.Keypad9) return (char)('0' + v - (int)KeyCode.Keypad0);
			if (_key >= KeyCode.A && _key <= KeyCode.Z && (GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift))) return char.ToUpperInvariant((char)v);
			return v >= 32 && v < 127 ? (char)v : '\0';
		}
	}
}
