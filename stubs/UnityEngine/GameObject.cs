// Stand-in for UnityEngine.GameObject (Unity 4 engine); not the real engine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal string m_tag = "Untagged";
		internal bool m_activeSelf = true;
		internal bool m_asset;
		internal bool m_dontDestroy;
		static readonly Dictionary<string, Type> s_typesByName = new Dictionary<string, Type>();

		public GameObject() : this("New Game Object") { }
		public GameObject(string _name) : this(_name, false) { }
		public GameObject(string _name, params Type[] _components) : this(_name, false)
		{
			foreach (Type t in _components) AddComponent(t);
		}
		internal GameObject(string _name, bool _asset)
		{
			m_name = _name;
			m_asset = _asset;
			m_transform = (Transform)Attach(new Transform());
			if (!_asset) Host.s_objects.Add(this);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is kept. Unity logs an error for a tag that is not defined in the Tag
		/// Manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		/// <summary>
		/// Any int is kept. Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
		internal bool Live => !m_asset && !m_destroyed && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = Live;
			m_activeSelf = value;
			ActivationChanged(this, was);
		}

		// Awake/OnEnable or OnDisable for the subtree whose activeInHierarchy (in the scene) changed.
		internal static void ActivationChanged(GameObject _go, bool _was)
		{
			bool now = _go.Live;
			if (now != _was) Propagate(_go, now);
		}
		// Like Unity, the subtree is taken before the callbacks run: a child that an Awake moves elsewhere still wakes.
		static void Propagate(GameObject _go, bool _active)
		{
			Transform[] children = _go.m_transform.m_children.ToArray();
			foreach (Component c in _go.m_components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (_active) mb.Activate();
					else mb.Deactivate();
				}
			foreach (Transform child in children)
				if (child.gameObject.m_activeSelf) Propagate(child.gameObject, _active);
		}

		internal void SetAsset(bool _asset)
		{
			m_asset = _asset;
			if (_asset) Host.s_objects.Remove(this);
			else Host.s_objects.Add(this);
			foreach (Transform child in m_transform.m_children) child.gameObject.SetAsset(_asset);
		}

		internal Component Attach(Component _c)
		{
			_c.m_gameObject = this;
			m_components.Add(_c);
			return _c;
		}

		public Component AddComponent(Type _type)
		{
			if (_type == typeof(Transform)) return m_transform;
			foreach (RequireComponent req in _type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = Attach((Component)Activator.CreateInstance(_type, true));
			if (c is MonoBehaviour mb && Live) mb.Activate();
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string _className) => AddComponent(FindType(_className));

		static Type FindType(string _name)
		{
			lock (s_typesByName)
			{
				if (s_typesByName.TryGetValue(_name, out Type found)) return found;
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = asm.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
						if (t != null && t.Name == _name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
							return s_typesByName[_name] = t;
				}
				// An unknown class name throws here. Unity logs an error and returns null.
				throw new ArgumentException("AddComponent: no component class named " + _name);
			}
		}

		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_components)
				if (_type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => m_components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, _includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject _go, bool _includeInactive, List<T> _found)
		{
			if (!_includeInactive && !_go.activeInHierarchy) return;
			foreach (Component c in _go.m_components)
				if (c is T t) _found.Add(t);
			foreach (Transform child in _go.m_transform.m_children) Collect(child.gameObject, _includeInactive, _found);
		}

		public void SendMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(this, _methodName, _value) && _options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + _methodName + " has no receiver!");
		}
		public void SendMessage(string _methodName, SendMessageOptions _options) => SendMessage(_methodName, null, _options);
		public void BroadcastMessage(string _methodName, object _parameter = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Transform t in GetComponentsInChildren<Transform>())
				received |= Deliver(t.gameObject, _methodName, _parameter);
			if (!received && _options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + _methodName + " has no receiver!");
		}
		public void BroadcastMessage(string _methodName, SendMessageOptions _options) => BroadcastMessage(_methodName, null, _options);

		// Messages reach every MonoBehaviour (enabled or not) of an active GameObject.
		static bool Deliver(GameObject _go, string _methodName, object _value)
		{
			if (!_go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in _go.m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed)
					received |= Host.Message(mb, _methodName, _value);
			return received;
		}

		// Name or path ("a/b", "/root/child"); active objects only.
		public static GameObject Find(string _name)
		{
			string[] parts = _name.Split('/');
			foreach (GameObject go in Host.s_objects)
				if (!go.m_destroyed && go.activeInHierarchy && PathMatches(go.m_transform, parts)) return go;
			return null;
		}
		static bool PathMatches(Transform _t, string[] _parts)
		{
			int i = _parts.Length - 1;
			for (; i >= 0 && _parts[i] != ""; i--, _t = _t.m_parent)
				if (_t == null || _t.gameObject.m_name != _parts[i]) return false;
			return i < 0 || _t == null;
		}
	}
}
