// Stand-in for UnityEngine.Behaviour (Unity 4 engine); not the real engine.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed && gameObject.Live)
				{
					if (value) mb.Activate();
					else if (mb.m_live)
					{
						mb.m_live = false;
						Host.Call(mb, "OnDisable");
					}
				}
			}
		}
	}
}
