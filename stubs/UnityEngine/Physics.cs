// Stand-in for the Unity 4 physics (Physics, Collider, Rigidbody...): ray/sphere queries against the scene's sphere and box colliders, no simulation; not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Answers Unity-style physics queries by testing each enabled sphere or box collider on an
	/// active object in the layer mask directly, with no broad phase and no contacts; Rigidbody
	/// only stores velocities that its force methods change, and ignore lists are recorded for the
	/// host to read.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	// Settable so that a host can make the Collision it sends (nothing is simulated).
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray _ray, out RaycastHit _hit, float _maxDistance)
		{
			_hit = default(RaycastHit);
			return enabled && gameObject.activeInHierarchy && Cast(_ray.origin, _ray.direction, 0f, _maxDistance, out _hit);
		}

		// A sphere of _radius (0: a ray) leaving _origin along the unit _direction: first contact within _maxDistance.
		internal bool Cast(Vector3 _origin, Vector3 _direction, float _radius, float _maxDistance, out RaycastHit _hit)
		{
			_hit = default(RaycastHit);
			float distance;
			Vector3 normal;
			if (_direction.sqrMagnitude == 0f || !Sweep(_origin, _direction, _radius, out distance, out normal) || distance > _maxDistance) return false;
			_hit = new RaycastHit { distance = distance, normal = normal, point = _origin + _direction * distance - normal * _radius, collider = this };
			return true;
		}

		// Entry distance and surface normal; a ray starting inside misses (as in Unity), a sphere starting inside hits at 0.
		internal virtual bool Sweep(Vector3 _origin, Vector3 _direction, float _radius, out float _distance, out Vector3 _normal)
		{
			// A collider class that overrides neither this nor Overlaps is never hit by any query
			// and has zero-size bounds, unlike Unity, where every collider shape takes part.
			_distance = 0f;
			_normal = Vector3.zero;
			return false;
		}

		internal virtual bool Overlaps(Vector3 _center, float _radius) { return false; }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		public Vector3 center;

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }

		internal override bool Sweep(Vector3 _origin, Vector3 _direction, float _radius, out float _distance, out Vector3 _normal)
		{
			_distance = 0f;
			_normal = -_direction;
			Vector3 c = WorldCenter, oc = _origin - c;
			float r = WorldRadius + _radius, b = Vector3.Dot(oc, _direction), cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f) return _radius > 0f;
			float disc = b * b - cc;
			if (disc < 0f || b > 0f) return false;
			_distance = -b - Mathf.Sqrt(disc);
			_normal = (_origin + _direction * _distance - c).normalized;
			return true;
		}

		internal override bool Overlaps(Vector3 _center, float _radius)
		{
			float r = WorldRadius + _radius;
			return (_center - WorldCenter).sqrMagnitude <= r * r;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;

		Vector3 WorldHalfSize { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

		public override Bounds bounds
		{
			get
			{
				Vector3 h = WorldHalfSize, e = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = Vector3.zero;
					axis[i] = h[i];
					axis = transform.rotation * axis;
					e += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
				}
				return new Bounds(transform.TransformPoint(center), e * 2f);
			}
		}

		// Slab test in the box's frame; a swept sphere is taken as the box grown by its radius.
		internal override bool Sweep(Vector3 _origin, Vector3 _direction, float _radius, out float _distance, out Vector3 _normal)
		{
			_distance = 0f;
			_normal = -_direction;
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Vector3 o = inverse * (_origin - transform.TransformPoint(center)), d = inverse * _direction;
			Vector3 h = WorldHalfSize + Vector3.one * _radius;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity, side = 0f;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i], s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tMin) { tMin = t1; axis = i; side = s; }
				if (t2 < tMax) tMax = t2;
			}
			if (tMax < tMin || tMax < 0f) return false;
			if (tMin < 0f) return _radius > 0f;
			_distance = tMin;
			Vector3 n = Vector3.zero;
			n[axis] = side;
			_normal = transform.rotation * n;
			return true;
		}

		internal override bool Overlaps(Vector3 _center, float _radius)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (_center - transform.TransformPoint(center)), h = WorldHalfSize, q = p;
			for (int i = 0; i < 3; i++) q[i] = Mathf.Clamp(p[i], -h[i], h[i]);
			return (p - q).sqrMagnitude <= _radius * _radius;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		public bool useGravity = true, isKinematic;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		// Forces change the velocity at once (one fixed step for Force/Acceleration); nothing moves the body by itself.
		public void AddForce(Vector3 _force, ForceMode _mode = ForceMode.Force) { if (!isKinematic) velocity += Change(_force, _mode); }
		public void AddRelativeForce(Vector3 _force, ForceMode _mode = ForceMode.Force) { AddForce(transform.TransformDirection(_force), _mode); }
		// Inertia taken as the mass about every axis.
		public void AddTorque(Vector3 _torque, ForceMode _mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(_torque, _mode); }
		public void AddRelativeTorque(Vector3 _torque, ForceMode _mode = ForceMode.Force) { AddTorque(transform.TransformDirection(_torque), _mode); }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }

		Vector3 Change(Vector3 _value, ForceMode _mode)
		{
			switch (_mode)
			{
				case ForceMode.Force: return _value * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return _value * Time.fixedDeltaTime;
				case ForceMode.Impulse: return _value / mass;
				default: return _value;
			}
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;

		static readonly HashSet<long> s_ignoredLayers = new HashSet<long>();
		static readonly List<KeyValuePair<Collider, Collider>> s_ignoredColliders = new List<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hit, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(_origin, _direction, 0f, _maxDistance, _layerMask);
			_hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Ray _ray, out RaycastHit _hit, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers) { return Raycast(_ray.origin, _ray.direction, out _hit, _maxDistance, _layerMask); }

		public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers) { return RaycastAll(_ray.origin, _ray.direction, _maxDistance, _layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 _origin, Vector3 _direction, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers) { return Cast(_origin, _direction, 0f, _maxDistance, _layerMask).ToArray(); }

		public static bool Linecast(Vector3 _start, Vector3 _end, int _layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(_start, _end, out hit, _layerMask);
		}

		public static bool Linecast(Vector3 _start, Vector3 _end, out RaycastHit _hit, int _layerMask = DefaultRaycastLayers)
		{
			return Raycast(_start, _end - _start, out _hit, (_end - _start).magnitude, _layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 _position, float _radius, int _layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Colliders(_layerMask)) if (c.Overlaps(_position, _radius)) result.Add(c);
			return result.ToArray();
		}

		// The capsule is approximated by spheres along its segment, each swept along the direction; nearest contact per collider.
		public static RaycastHit[] CapsuleCastAll(Vector3 _point1, Vector3 _point2, float _radius, Vector3 _direction, float _maxDistance = Mathf.Infinity, int _layerMask = DefaultRaycastLayers)
		{
			Dictionary<Collider, RaycastHit> nearest = new Dictionary<Collider, RaycastHit>();
			int steps = _radius > 0f ? Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(_point1, _point2) / _radius)) : 1;
			for (int i = 0; i <= steps; i++)
			{
				foreach (RaycastHit h in Cast(Vector3.Lerp(_point1, _point2, (float)i / steps), _direction, _radius, _maxDistance, _layerMask))
				{
					RaycastHit previous;
					if (!nearest.TryGetValue(h.collider, out previous) || h.distance < previous.distance) nearest[h.collider] = h;
				}
			}
			List<RaycastHit> hits = new List<RaycastHit>(nearest.Values);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Nothing is simulated: the pairs are only kept.
		public static void IgnoreCollision(Collider _collider1, Collider _collider2, bool _ignore = true)
		{
			s_ignoredColliders.RemoveAll(p => (p.Key == _collider1 && p.Value == _collider2) || (p.Key == _collider2 && p.Value == _collider1));
			if (_ignore) s_ignoredColliders.Add(new KeyValuePair<Collider, Collider>(_collider1, _collider2));
		}

		// host: whether the game asked to ignore collisions between these two colliders.
		public static bool GetIgnoreCollision(Collider _collider1, Collider _collider2)
		{
			return s_ignoredColliders.Exists(p => (p.Key == _collider1 && p.Value == _collider2) || (p.Key == _collider2 && p.Value == _collider1));
		}

		public static void IgnoreLayerCollision(int _layer1, int _layer2, bool _ignore = true)
		{
			long key = LayerPair(_layer1, _layer2);
			if (_ignore) s_ignoredLayers.Add(key); else s_ignoredLayers.Remove(key);
		}

		static long LayerPair(int _a, int _b) { return _a < _b ? ((long)_a << 32) | (uint)_b : ((long)_b << 32) | (uint)_a; }

		// Enabled colliders (triggers too, as Unity 4) of active GameObjects whose layer is in the mask.
		static List<Collider> Colliders(int _layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && (_layerMask & (1 << c.gameObject.layer)) != 0) result.Add(c);
			return result;
		}

		static List<RaycastHit> Cast(Vector3 _origin, Vector3 _direction, float _radius, float _maxDistance, int _layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 direction = _direction.normalized;
			foreach (Collider c in Colliders(_layerMask))
			{
				RaycastHit hit;
				if (c.Cast(_origin, direction, _radius, _maxDistance, out hit)) hits.Add(hit);
			}
			// Hits are sorted nearest first, so RaycastAll and CapsuleCastAll return them in that
			// order here, whereas Unity does not order the results of these queries.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		internal static void Reset()
		{
			s_ignoredLayers.Clear();
			s_ignoredColliders.Clear();
		}
	}
}
