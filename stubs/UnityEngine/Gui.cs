// Stand-in for the Unity 4 immediate-mode GUI (GUI, GUILayout, GUIStyle, Event...): draws nothing; not the real engine.
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Layout = 8, Used = 12 }

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public int button;
		public Vector2 mousePosition;

		internal Event(EventType _type, KeyCode _key, char _character, int _button)
		{
			type = _type;
			keyCode = _key;
			character = _character;
			button = _button;
			mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		public void Use() { type = EventType.Used; }

		// The key or mouse event the host made this frame (Input.PressKey...), else a Layout event.
		public static Event current { get { return Input.s_event ?? new Event(EventType.Layout, KeyCode.None, '\0', 0); } }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string _text) { text = _text; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;

		// Size of the text in the default font: about 0.55 em a character, one line high, plus the style's padding.
		public Vector2 CalcSize(GUIContent _content)
		{
			float size = fontSize > 0 ? fontSize : 12f;
			return new Vector2((_content.text ?? "").Length * size * 0.55f + 6f, size * 1.25f + 6f);
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle(), label = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly string m_kind;
		internal readonly float m_value;
		internal GUILayoutOption(string _kind, float _value) { m_kind = _kind; m_value = _value; }
	}

	public static class GUI
	{
		static string s_focused = "";
		static GUISkin s_skin;

		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static string LastLabel; // host: the text of the last GUI.Label(Rect, string) drawn
		public static GUISkin skin { get { return s_skin ?? (s_skin = new GUISkin()); } set { s_skin = value; } }

		public static void Box(Rect _position, string _text) { }
		public static void Label(Rect _position, string _text) { LastLabel = _text; }
		/// <summary>
		/// Never reports a click in this stub, unlike Unity, which returns true when the button is
		/// clicked.
		/// </summary>
		public static bool Button(Rect _position, string _text) { return false; }
		public static void SetNextControlName(string _name) { }
		public static void FocusControl(string _name) { s_focused = _name ?? ""; }
		public static string GetNameOfFocusedControl() { return s_focused; }

		internal static void Reset()
		{
			s_focused = "";
			s_skin = null;
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			depth = 0;
			LastLabel = null;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect _screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] _options) { }
		public static void BeginHorizontal(string _style, params GUILayoutOption[] _options) { }
		public static void EndHorizontal() { }
		/// <summary>
		/// The scroll position is handed back unchanged, unlike Unity, where the user's scrolling
		/// changes it.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 _scrollPosition, bool _alwaysShowHorizontal, bool _alwaysShowVertical, params GUILayoutOption[] _options) { return _scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// As with GUI.Button, no click is ever reported here, unlike Unity.
		/// </summary>
		public static bool Button(string _text, params GUILayoutOption[] _options) { return false; }
		public static void Label(string _text, params GUILayoutOption[] _options) { }
		public static void Label(GUIContent _content, params GUILayoutOption[] _options) { }
		/// <summary>
		/// Returns the text unchanged, unlike Unity, which returns it as the user edited it.
		/// </summary>
		public static string TextField(string _text, params GUILayoutOption[] _options) { return _text; }
		public static GUILayoutOption Width(float _width) { return new GUILayoutOption("Width", _width); }
		public static GUILayoutOption Height(float _height) { return new GUILayoutOption("Height", _height); }
		public static GUILayoutOption MaxWidth(float _maxWidth) { return new GUILayoutOption("MaxWidth", _maxWidth); }
	}

	public static class GUILayoutUtility
	{
		// Unity answers this dummy rect during the Layout event; nothing is laid out here.
		public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
	}
}
