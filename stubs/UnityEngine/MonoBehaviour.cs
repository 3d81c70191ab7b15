// Stand-in for UnityEngine.MonoBehaviour (Unity 4 engine); not the real engine.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_live, m_started;

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			if (!gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, _routine);
			co.Step();
			if (!co.m_done) Host.s_coroutines.Add(co);
			return co;
		}

		public Coroutine StartCoroutine(string _methodName, object _value = null)
		{
			object routine = Host.Invoke(this, _methodName, _value);
			return routine is IEnumerator e ? StartCoroutine(e) : null;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Host.s_coroutines)
				if (ReferenceEquals(co.m_owner, this)) co.m_done = true;
		}

		public static void print(object _message) => Debug.Log(_message);

		// Called when the behaviour is (again) on an active GameObject of the scene: Awake once, then OnEnable if enabled.
		internal void Activate()
		{
			if (m_destroyed || !gameObject.Live) return;
			if (!m_awoken)
			{
				m_awoken = true;
				Host.s_behaviours.Add(this);
				Host.Call(this, "Awake");
			}
			if (m_enabled && !m_live && !m_destroyed && gameObject.Live)
			{
				m_live = true;
				Host.Call(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (m_live)
			{
				m_live = false;
				Host.Call(this, "OnDisable");
			}
			StopAllCoroutines();
		}
	}
}
