// Stand-in for UnityEngine.Resources (Unity 4 engine); not the real engine. Assets are what the host registered, else blank placeholders (missing art).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_placeholders = new Dictionary<string, Object>();

		public static Object Load(string _path) => Load(_path, typeof(Object));

		public static Object Load(string _path, Type _type)
		{
			if (Host.s_assets.TryGetValue(_path, out Object asset)) return AsType(asset, _type);
			string key = _path + "|" + _type.FullName;
			if (!s_placeholders.TryGetValue(key, out Object blank))
				s_placeholders[key] = blank = Placeholder(_path, _type);
			return blank;
		}

		// A prefab answers for its GameObject and for any of its root's components.
		static Object AsType(Object _asset, Type _type)
		{
			if (_type.IsInstanceOfType(_asset)) return _asset;
			GameObject go = _asset as GameObject ?? (_asset as Component)?.gameObject;
			if (go == null) return null;
			return _type == typeof(GameObject) ? go : typeof(Component).IsAssignableFrom(_type) ? go.GetComponent(_type) : null;
		}

		static Object Placeholder(string _path, Type _type)
		{
			if (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
			{
				var go = new GameObject(_path.Substring(_path.LastIndexOf('/') + 1), true);
				return _type == typeof(Object) || _type == typeof(GameObject) ? go : go.AddComponent(_type);
			}
			Object blank = (Object)Activator.CreateInstance(_type, true);
			blank.m_name = _path.Substring(_path.LastIndexOf('/') + 1);
			return blank;
		}
	}
}
