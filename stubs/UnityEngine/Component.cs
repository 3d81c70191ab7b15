// Stand-in for UnityEngine.Component (Unity 4 engine); not the real engine.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.m_transform;
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Camera camera => GetComponent<Camera>();
		public Light light => GetComponent<Light>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public NetworkView networkView => GetComponent<NetworkView>();
		public GUIText guiText => GetComponent<GUIText>();

		public Component GetComponent(Type _type) => m_gameObject.GetComponent(_type);
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool _includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(_includeInactive);

		public void SendMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(_methodName, _value, _options);
		public void SendMessage(string _methodName, SendMessageOptions _options) => m_gameObject.SendMessage(_methodName, null, _options);
		public void BroadcastMessage(string _methodName, object _parameter = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver) => m_gameObject.BroadcastMessage(_methodName, _parameter, _options);
		public void BroadcastMessage(string _methodName, SendMessageOptions _options) => m_gameObject.BroadcastMessage(_methodName, null, _options);
	}
}
