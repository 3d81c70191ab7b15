// Stand-in for UnityEngine.Input (Unity 4 engine): input is what the host sets; not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		static Dictionary<string, KeyCode> s_names;
		static string s_inputString = "";
		internal static Event s_event;

		public static Vector3 mousePosition { get; private set; }
		public static bool anyKey { get { return s_held.Count > 0; } }
		public static bool anyKeyDown { get { return s_down.Count > 0; } }
		public static string inputString { get { return s_inputString; } }

		public static bool GetKey(KeyCode _key) { return s_held.Contains(_key); }
		public static bool GetKeyDown(KeyCode _key) { return s_down.Contains(_key); }
		public static bool GetKeyUp(KeyCode _key) { return s_up.Contains(_key); }
		public static bool GetKey(string _name) { return GetKey(KeyFromName(_name)); }
		public static bool GetKeyDown(string _name) { return GetKeyDown(KeyFromName(_name)); }
		public static bool GetKeyUp(string _name) { return GetKeyUp(KeyFromName(_name)); }
		public static bool GetMouseButton(int _button) { return GetKey(KeyCode.Mouse0 + _button); }
		public static bool GetMouseButtonDown(int _button) { return GetKeyDown(KeyCode.Mouse0 + _button); }
		public static bool GetMouseButtonUp(int _button) { return GetKeyUp(KeyCode.Mouse0 + _button); }
		public static float GetAxis(string _name) { float v; return s_axes.TryGetValue(_name, out v) ? v : 0f; }
		public static float GetAxisRaw(string _name) { return GetAxis(_name); }
		public static string[] GetJoystickNames() { return new string[0]; }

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

		// host: axis value returned by GetAxis/GetAxisRaw until set again ("Mouse X", "Mouse ScrollWheel", joystick axes...).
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

		static KeyCode KeyFromName(string _name)
		{
			if (s_names == null)
			{
				s_names = new Dictionary<string, KeyCode>();
				foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) s_names.TryAdd(KeyName(k), k);
			}
			KeyCode key;
			return s_names.TryGetValue(_name, out key) ? key : KeyCode.None;
		}

		// Unity's key names: "a", "1", "[1]", "left shift", "up", "mouse 0", "joystick button 0", "joystick 1 button 0"...
		static string KeyName(KeyCode _key)
		{
			int v = (int)_key;
			if (v > 32 && v < 127) return ((char)v).ToString();
			if (_key >= KeyCode.Keypad0 && _key <= KeyCode.Keypad9) return "[" + (v - (int)KeyCode.Keypad0) + "]";
			if (_key >= KeyCode.Mouse0 && _key <= KeyCode.Mouse6) return "mouse " + (v - (int)KeyCode.Mouse0);
			if (_key >= KeyCode.JoystickButton0)
			{
				int j = (v - (int)KeyCode.JoystickButton0) / 20, b = (v - (int)KeyCode.JoystickButton0) % 20;
				return j == 0 ? "joystick button " + b : "joystick " + j + " button " + b;
			}
			switch (_key)
			{
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				case KeyCode.LeftArrow: return "left";
				case KeyCode.RightArrow: return "right";
				case KeyCode.LeftControl: return "left ctrl";
				case KeyCode.RightControl: return "right ctrl";
				case KeyCode.LeftCommand: return "left cmd";
				case KeyCode.RightCommand: return "right cmd";
				case KeyCode.KeypadEnter: return "enter";
				case KeyCode.KeypadPeriod: return "[.]";
				case KeyCode.KeypadDivide: return "[/]";
				case KeyCode.KeypadMultiply: return "[*]";
				case KeyCode.KeypadMinus: return "[-]";
				case KeyCode.KeypadPlus: return "[+]";
				case KeyCode.KeypadEquals: return "equals";
			}
			string s = _key.ToString(), name = "";
			for (int i = 0; i < s.Length; i++) name += (i > 0 && char.IsUpper(s[i]) ? " " : "") + char.ToLowerInvariant(s[i]);
			return name;
		}
	}
}
