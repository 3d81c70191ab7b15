// Stand-in for NGUI 2.x Localization (Tasharen Entertainment) with the game's patched ContainsKey; not the real NGUI.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization s_instance;

	readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(Localization)) as Localization;
				if (s_instance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					s_instance = go.AddComponent<Localization>();
				}
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null) s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this) s_instance = null;
	}

	public static string Localize(string _key)
	{
		string value;
		return instance.m_values.TryGetValue(_key, out value) ? value : _key;
	}

	// patched member of the game's NGUI copy
	public static bool ContainsKey(string _key)
	{
		return instance.m_values.ContainsKey(_key);
	}

	// host: loads a language file's text, NGUI's "key = value" lines ("//" comments, "\n" escapes)
	public void Load(string _text)
	{
		m_values.Clear();
		foreach (string line in _text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.TrimStart().StartsWith("//")) continue;
			m_values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}
}
