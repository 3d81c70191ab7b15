using UnityEngine;
using System.Collections.Generic;

// The game's helpers on engine types (extension methods, also called as UnityEngineExtensions.X(...)).
public static class UnityEngineExtensions
{
	#region Transform / GameObject
	// Zero local position and rotation (after a reparenting), and unit local scale unless told otherwise
	public static void ResetLocal(this Transform _transform, bool _resetScale = true)
	{
		_transform.localPosition = Vector3.zero;
		_transform.localRotation = Quaternion.identity;

		if (_resetScale)
			_transform.localScale = Vector3.one;
	}

	// First descendant (depth-first) with exactly this name
	public static Transform FindInAllChildren(this Transform _transform, string _name)
	{
		for (int i = 0; i < _transform.GetChildCount(); i++)
		{
			Transform child = _transform.GetChild(i);

			if (child.name == _name)
				return child;

			Transform found = child.FindInAllChildren(_name);
			if (found != null)
				return found;
		}

		return null;
	}

	// Every descendant (depth-first) whose name contains the string ("Collider" finds "Collider1", "Collider2"...)
	public static Transform[] FindAllInAllChildren(this Transform _transform, string _name)
	{
		List<Transform> found = new List<Transform>();
		AddAllInAllChildren(_transform, _name, found);
		return found.ToArray();
	}

	private static void AddAllInAllChildren(Transform _transform, string _name, List<Transform> _found)
	{
		for (int i = 0; i < _transform.GetChildCount(); i++)
		{
			Transform child = _transform.GetChild(i);

			if (child.name.Contains(_name))
				_found.Add(child);

			AddAllInAllChildren(child, _name, _found);
		}
	}

	// First descendant (depth-first) whose name contains the string
	public static Transform FindContains(this Transform _transform, string _namePart)
	{
		for (int i = 0; i < _transform.GetChildCount(); i++)
		{
			Transform child = _transform.GetChild(i);

			if (child.name.Contains(_namePart))
				return child;

			Transform found = child.FindContains(_namePart);
			if (found != null)
				return found;
		}

		return null;
	}

	// "/root/parent/object", as GameObject.Find takes it
	public static string GetGameObjectPath(this Transform _transform)
	{
		string path = "/" + _transform.name;

		for (Transform parent = _transform.parent; parent != null; parent = parent.parent)
		{
			path = "/" + parent.name + path;
		}

		return path;
	}

	public static void SetLayerRecursively(this GameObject _gameObject, int _layer)
	{
		_gameObject.layer = _layer;

		Transform transform = _gameObject.transform;
		for (int i = 0; i < transform.GetChildCount(); i++)
		{
			transform.GetChild(i).gameObject.SetLayerRecursively(_layer);
		}
	}
	#endregion

	#region Physics
	// The TargetableObject on the collider's object, else on its nearest parent having one
	public static TargetableObject RetreiveTargetObjFromCollider(this Collider _collider)
	{
		if (_collider == null)
			return null;

		for (Transform current = _collider.transform; current != null; current = current.parent)
		{
			TargetableObject targetObj = current.GetComponent<TargetableObject>();
			if (targetObj != null)
				return targetObj;
		}

		return null;
	}

	// Every hit along the ray within the distance, on the layers of the mask
	public static RaycastHit[] RaycastLayer(this Ray _ray, float _distance, int _layerMask)
	{
		return Physics.RaycastAll(_ray, _distance, _layerMask);
	}

	// Mask of the named layers (names the project does not define are left out)
	public static int ProcessLayerMask(string[] _layerNames)
	{
		int mask = 0;

		for (int i = 0; i < _layerNames.Length; i++)
		{
			int layer = LayerMask.NameToLayer(_layerNames[i]);
			if (layer >= 0)
				mask |= 1 << layer;
		}

		return mask;
	}
	#endregion

	#region Colours
	// "RRGGBB", as in NGUI colour codes "[RRGGBB]"
	public static string ToHex(this Color _color)
	{
		return ToByte(_color.r).ToString("X2") + ToByte(_color.g).ToString("X2") + ToByte(_color.b).ToString("X2");
	}

	private static int ToByte(float _channel)
	{
		return (int)System.Math.Round(Mathf.Clamp(_channel, 0.0f, 1.0f) * 255.0f);
	}

	public static Color ToColor(this Vector4 _vector)
	{
		return new Color(_vector.x, _vector.y, _vector.z, _vector.w);
	}
	#endregion

	#region Maths
	// Distance from the point to the line through _linePoint along _direction
	public static float DistPointToVector(this Vector3 _point, Vector3 _direction, Vector3 _linePoint)
	{
		Vector3 toPoint = _point - _linePoint;

		if (_direction.sqrMagnitude == 0.0f)
			return toPoint.magnitude;

		return Vector3.Cross(toPoint, _direction.normalized).magnitude;
	}

	// Fraction (0..1) of the way from _from to _to where the point stands, projected on that segment
	public static float GetLerp(this Vector3 _point, Vector3 _from, Vector3 _to)
	{
		Vector3 segment = _to - _from;
		float sqrLength = segment.sqrMagnitude;

		if (sqrLength == 0.0f)
			return 1.0f;

		Vector3 toPoint = _point - _from;
		float dot = toPoint.x * segment.x + toPoint.y * segment.y + toPoint.z * segment.z;

		return Mathf.Clamp(dot / sqrLength, 0.0f, 1.0f);
	}

	// Fraction (0..1) of the way from _from to _to where the value stands (an inverse lerp, clamped)
	public static float GetLerpValue(this float _value, float _from, float _to)
	{
		if (_from == _to)
			return 0.0f;

		return Mathf.Clamp((_value - _from) / (_to - _from), 0.0f, 1.0f);
	}

	public static float Diff(this float _value, float _other)
	{
		return Mathf.Abs(_value - _other);
	}

	public static int ToInt(this bool _value)
	{
		return _value ? 1 : 0;
	}

	// Point where a ray from the rectangle's centre along _direction crosses the border (y = infinity when there is none)
	public static Vector2 IntersectionWithRayFromCenter(this Rect _rect, Vector2 _direction)
	{
		if (_direction.x == 0.0f && _direction.y == 0.0f)
			return new Vector2(float.PositiveInfinity, float.PositiveInfinity);

		Vector2 center = new Vector2(_rect.x + _rect.width * 0.5f, _rect.y + _rect.height * 0.5f);
		float halfWidth = Mathf.Abs(_rect.width) * 0.5f;
		float halfHeight = Mathf.Abs(_rect.height) * 0.5f;

		float scaleX = _direction.x != 0.0f ? halfWidth / Mathf.Abs(_direction.x) : float.PositiveInfinity;
		float scaleY = _direction.y != 0.0f ? halfHeight / Mathf.Abs(_direction.y) : float.PositiveInfinity;
		float scale = System.Math.Min(scaleX, scaleY);

		return new Vector2(center.x + _direction.x * scale, center.y + _direction.y * scale);
	}
	#endregion

	#region Particles
	// Live particles die within _life seconds (a stopped beam fades out quickly)
	public static void SetParticlesLife(this ParticleSystem _particleSystem, float _life)
	{
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_particleSystem.particleCount];
		int count = _particleSystem.GetParticles(particles);

		for (int i = 0; i < count; i++)
		{
			if (particles[i].lifetime > _life)
				particles[i].lifetime = _life;
		}

		_particleSystem.SetParticles(particles, count);
	}
	#endregion
}
