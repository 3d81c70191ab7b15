// Stand-in for UnityEngine.Object (Unity 4 engine); not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Gives every engine object an id, a name that components share with their GameObject, and
	/// Unity's fake-null rule where a destroyed object equals null; Destroy only queues work for
	/// the host's frame loop, and Instantiate rebuilds the whole hierarchy and remaps references
	/// into it.
	/// </summary>
	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		internal string m_name = "";

		public string name
		{
			get { return this is Component c ? c.gameObject.m_name : m_name; }
			set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
		}

		public int GetInstanceID() => m_id;
		public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

		public static implicit operator bool(Object _o) => !ReferenceEquals(_o, null) && !_o.m_destroyed;
		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = !_a, bNull = !_b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) => !(_a == _b);

		public static void Destroy(Object _obj, float _t = 0f)
		{
			if (_obj) Host.s_destroyQueue.Add((_obj, Time.time + _t));
		}
		public static void DestroyObject(Object _obj, float _t = 0f) => Destroy(_obj, _t);
		public static void DestroyImmediate(Object _obj) => Host.DestroyNow(_obj);

		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject ?? (_target as Component)?.gameObject;
			if (go != null) go.transform.Root.gameObject.m_dontDestroy = true;
		}

		public static Object[] FindObjectsOfType(Type _type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (_type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components)
					if (_type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		public static Object FindObjectOfType(Type _type)
		{
			Object[] all = FindObjectsOfType(_type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static Object Instantiate(Object _original) => Clone(_original, false, Vector3.zero, Quaternion.identity);
		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation) => Clone(_original, true, _position, _rotation);

		// Unity semantics: the whole hierarchy is cloned, fields are copied and references into the hierarchy point to the clones.
		static Object Clone(Object _original, bool _place, Vector3 _position, Quaternion _rotation)
		{
			GameObject source = _original as GameObject ?? (_original as Component)?.gameObject;
			if (source == null)
			{
				// Any other object is a shallow memberwise copy here, so its reference-type fields
				// stay shared with the original.
				Object copy = (Object)_original.MemberwiseClone();
				copy.m_id = ++s_nextId;
				copy.m_name = _original.m_name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CloneObject(source, map);
			var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, typeof(Component), map, visited);
					if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
				}
			root.m_name = source.m_name + "(Clone)";
			root.transform.position = _place ? _position : source.transform.position;
			root.transform.rotation = _place ? _rotation : source.transform.rotation;
			GameObject.ActivationChanged(root, false);
			return map[_original];
		}

		static GameObject CloneObject(GameObject _source, Dictionary<Object, Object> _map)
		{
			var go = new GameObject(_source.m_name, false);
			go.m_activeSelf = _source.m_activeSelf;
			go.m_tag = _source.m_tag;
			go.layer = _source.layer;
			Transform st = _source.transform, t = go.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			_map[_source] = go;
			_map[st] = t;
			foreach (Component c in _source.m_components)
				if (!(c is Transform))
					_map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (Transform child in st.m_children)
			{
				Transform ct = CloneObject(child.gameObject, _map).transform;
				ct.m_parent = t;
				t.m_children.Add(ct);
			}
			return go;
		}

		static void CopyFields(object _from, object _to, Type _stop, Dictionary<Object, Object> _map, Dictionary<object, object> _visited)
		{
			// Copies every instance field, private ones too, unlike Unity, which copies only
			// public fields and those marked SerializeField; only delegates and instances of
			// non-serializable classes keep the clone's own values.
			for (Type type = _from.GetType(); type != null && type != _stop && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && Serializable(f.GetValue(_from)))
						f.SetValue(_to, CopyValue(f.GetValue(_from), _map, _visited));
		}

		// Unity does not serialize an instance of a plain class that is not [Serializable] (a stack, a dictionary...): the
		// clone keeps the one its own field initializer made instead of sharing the original's
		static bool Serializable(object _value)
		{
			if (_value == null || _value is Object || _value is string || _value is Array) return true;
			Type type = _value.GetType();
			return type.IsValueType || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				|| (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"));
		}

		static object CopyValue(object _value, Dictionary<Object, Object> _map, Dictionary<object, object> _visited)
		{
			if (_value == null) return null;
			if (_value is Object o) return _map.TryGetValue(o, out Object clone) ? clone : o;
			Type type = _value.GetType();
			if (type.IsValueType || _value is string || _value is Delegate) return _value;
			if (_visited.TryGetValue(_value, out object done)) return done;
			if (_value is Array array && array.Rank == 1)
			{
				var copy = (Array)array.Clone();
				_visited[_value] = copy;
				if (!type.GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), _map, _visited), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				_visited[_value] = list;
				foreach (object item in (IList)_value) list.Add(CopyValue(item, _map, _visited));
				return list;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				_visited[_value] = copy;
				CopyFields(_value, copy, null, _map, _visited);
				return copy;
			}
			return _value;
		}
	}
}
