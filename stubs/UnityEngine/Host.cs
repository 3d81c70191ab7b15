// Stand-in for the Unity engine's player loop (Unity 4 engine); not the real engine. Host members are for the host program and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// host: state the host and tests set or read
		public static bool ThrowExceptions;
		public static List<string> LevelNames = DefaultLevels();
		public static string LastOpenedUrl;
		// host: the objects each scene holds, built when that level loads, before OnLevelWasLoaded (scenes are not written)
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static bool QuitRequested;
		static string s_playerPrefsPath;
		public static string PlayerPrefsPath
		{
			get { return s_playerPrefsPath ?? System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
			set { s_playerPrefsPath = value; }
		}

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, float time)> s_destroyQueue = new List<(Object, float)>();
		internal static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		internal static bool s_inFrame;
		internal static int s_pendingLevel = -1;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		static List<string> DefaultLevels() => new List<string> { "StartScreen", "Connection", "GamePlay" };

		// host: one frame: pending Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end-of-frame destroys, level load, input.
		public static void Frame()
		{
			s_inFrame = true;
			try
			{
				Time.Advance();
				s_behaviours.RemoveAll(b => b.m_destroyed);
				foreach (MonoBehaviour b in s_behaviours.ToArray())
					if (b.m_live && !b.m_started)
					{
						b.m_started = true;
						Call(b, "Start");
					}
				Phase("FixedUpdate");
				Phase("Update");
				foreach (Coroutine co in s_coroutines.ToArray())
				{
					if (co.m_done) continue;
					if (co.m_owner.m_destroyed || !co.m_owner.gameObject.Live) co.m_done = true;
					else if (co.Ready()) co.Step();
				}
				s_coroutines.RemoveAll(co => co.m_done);
				Phase("LateUpdate");
				Phase("OnGUI");
				foreach ((Object obj, float time) entry in s_destroyQueue.ToArray())
					if (entry.time <= Time.time + 1e-6f)
					{
						s_destroyQueue.Remove(entry);
						DestroyNow(entry.obj);
					}
				if (s_pendingLevel >= 0)
				{
					int level = s_pendingLevel;
					s_pendingLevel = -1;
					LoadLevelNow(level);
				}
				Input.NextFrame();
			}
			finally
			{
				s_inFrame = false;
			}
		}

		// host:
		public static void Frames(int _count)
		{
			for (int i = 0; i < _count; i++) Frame();
		}

		// host: what Resources.Load returns for that path; the asset leaves the scene (a prefab is not updated).
		public static void RegisterPrefab(string _path, Object _asset)
		{
			GameObject go = _asset as GameObject ?? (_asset as Component)?.gameObject;
			if (go != null && !go.m_asset)
			{
				GameObject root = go.transform.Root.gameObject;
				bool was = root.Live;
				root.SetAsset(true);
				GameObject.ActivationChanged(root, was);
			}
			s_assets[_path] = _asset;
		}

		// host: a new empty prefab registered under that path; components added to it (or to children parented to it) get no Awake.
		public static GameObject NewPrefab(string _path)
		{
			var go = new GameObject(_path.Substring(_path.LastIndexOf('/') + 1), true);
			s_assets[_path] = go;
			return go;
		}

		// host: test isolation: destroys every object (DontDestroyOnLoad too), forgets prefabs, input, time, level and in-memory prefs.
		public static void Reset()
		{
			ThrowExceptions = false;
			s_inFrame = false;
			Random.seed = 0;
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null) DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_assets.Clear();
			Resources.s_placeholders.Clear();
			s_pendingLevel = -1;
			LevelNames = DefaultLevels();
			Application.loadedLevel = 0;
			Application.loadedLevelName = LevelNames[0];
			LastOpenedUrl = null;
			Scenes.Clear();
			QuitRequested = false;
			s_playerPrefsPath = null;
			PlayerPrefs.Forget();
			Time.Reset();
			Input.Reset();
		}

		static void Phase(string _callback)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (b.m_live && b.m_started) Call(b, _callback);
		}

		internal static void LoadLevelNow(int _index)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy) DestroyNow(go);
			Application.loadedLevel = _index;
			Application.loadedLevelName = LevelNames[_index];
			Time.s_levelLoadTime = Time.s_time;
			if (Scenes.TryGetValue(LevelNames[_index], out Action build)) build();
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed) go.SendMessage("OnLevelWasLoaded", _index, SendMessageOptions.DontRequireReceiver);
		}

		internal static void DestroyNow(Object _obj)
		{
			if (!_obj) return;
			if (_obj is GameObject go)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				for (int i = go.m_components.Count - 1; i > 0; i--) DestroyComponent(go.m_components[i]);
				go.transform.m_parent?.m_children.Remove(go.transform);
				s_objects.Remove(go);
				go.transform.m_destroyed = true;
			}
			else if (_obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			else if (_obj is Component c)
			{
				DestroyComponent(c);
				return;
			}
			_obj.m_destroyed = true;
		}

		static void DestroyComponent(Component _c)
		{
			if (_c is MonoBehaviour mb)
			{
				mb.Deactivate();
				if (mb.m_awoken) Call(mb, "OnDestroy");
			}
			_c.gameObject.m_components.Remove(_c);
			_c.m_destroyed = true;
		}

		// Instance methods of that name with 0 or 1 parameter, declared in the script's classes (most derived first).
		static MethodInfo[] Methods(Type _type, string _name)
		{
			if (s_methods.TryGetValue((_type, _name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == _name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return s_methods[(_type, _name)] = list.ToArray();
		}

		// Lifecycle callback (no parameter); an IEnumerator result runs as a coroutine.
		internal static void Call(MonoBehaviour _target, string _callback)
		{
			foreach (MethodInfo m in Methods(_target.GetType(), _callback))
				if (m.GetParameters().Length == 0)
				{
					Run(_target, m, null);
					return;
				}
		}

		internal static bool Message(MonoBehaviour _target, string _name, object _value)
		{
			MethodInfo m = Pick(_target, _name, _value, out object[] args);
			if (m == null) return false;
			Run(_target, m, args);
			return true;
		}

		internal static object Invoke(MonoBehaviour _target, string _name, object _value)
		{
			MethodInfo m = Pick(_target, _name, _value, out object[] args);
			return m == null ? null : Invoke(_target, m, args);
		}

		// The overload taking the value, else one without parameter, else (no value) one parameter given its default.
		static MethodInfo Pick(MonoBehaviour _target, string _name, object _value, out object[] _args)
		{
			MethodInfo[] methods = Methods(_target.GetType(), _name);
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && _value != null && ps[0].ParameterType.IsInstanceOfType(_value))
				{
					_args = new[] { _value };
					return m;
				}
			}
			_args = null;
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0) return m;
			if (_value == null)
				foreach (MethodInfo m in methods)
				{
					Type p = m.GetParameters()[0].ParameterType;
					_args = new[] { p.IsValueType ? Activator.CreateInstance(p) : null };
					return m;
				}
			return null;
		}

		static void Run(MonoBehaviour _target, MethodInfo _m, object[] _args)
		{
			if (Invoke(_target, _m, _args) is IEnumerator routine) _target.StartCoroutine(routine);
		}

		// A callback's exception is logged (Unity goes on) unless ThrowExceptions is set.
		static object Invoke(MonoBehaviour _target, MethodInfo _m, object[] _args)
		{
			try
			{
				return _m.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, _args, null);
			}
			catch (Exception e) when (!ThrowExceptions)
			{
				Debug.LogError(e);
				return null;
			}
		}
	}
}
