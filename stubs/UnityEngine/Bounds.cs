// Stand-in for UnityEngine.Bounds (Unity 4 engine); not the real engine.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;

		public Bounds(Vector3 _center, Vector3 _size) { center = _center; extents = _size * 0.5f; }

		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Contains(Vector3 _p)
		{
			Vector3 lo = min, hi = max;
			return _p.x >= lo.x && _p.x <= hi.x && _p.y >= lo.y && _p.y <= hi.y && _p.z >= lo.z && _p.z <= hi.z;
		}

		public bool Intersects(Bounds _b)
		{
			Vector3 lo = min, hi = max, olo = _b.min, ohi = _b.max;
			return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
		}

		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}
}
