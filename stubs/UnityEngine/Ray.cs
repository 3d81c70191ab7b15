// Stand-in for UnityEngine.Ray (Unity 4 engine); not the real engine.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_origin, m_direction;

		public Ray(Vector3 _origin, Vector3 _direction) { m_origin = _origin; m_direction = _direction.normalized; }

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

		public override string ToString() => "Origin: " + m_origin + ", Dir: " + m_direction;
	}
}
