// Stand-in for UnityEngine.Transform (Unity 4 engine); not the real engine. Real hierarchy maths (position, rotation, scale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		// Like Unity's `parent =`: the world position, rotation and scale are kept.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				GameObject go = gameObject;
				bool was = go.Live;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				if (value != null)
				{
					value.m_children.Add(this);
					if (value.gameObject.m_asset != go.m_asset) go.SetAsset(value.gameObject.m_asset);
				}
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				m_localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
				GameObject.ActivationChanged(go, was);
			}
		}
		internal Transform Root => m_parent == null ? this : m_parent.Root;

		public int GetChildCount() => m_children.Count;
		public Transform GetChild(int _index) => m_children[_index];

		// Relative path of child names ("a/b/c").
		public Transform Find(string _name)
		{
			Transform t = this;
			foreach (string part in _name.Split('/'))
			{
				t = t.m_children.Find(c => c.gameObject.m_name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		// As Unity, a rotation set on a transform is normalized (a zero quaternion gives the identity)
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = Quaternion.Normalize(value); } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = Quaternion.Normalize(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value); }
		}
		/// <summary>
		/// Internal in this stub, so game code cannot read it; Unity makes lossyScale public.
		/// </summary>
		internal Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 _position)
		{
			Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, _position);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 _position)
		{
			Vector3 p = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? _position : m_parent.InverseTransformPoint(_position)) - m_localPosition);
			return new Vector3(p.x / m_localScale.x, p.y / m_localScale.y, p.z / m_localScale.z);
		}
		public Vector3 TransformDirection(Vector3 _direction) => rotation * _direction;
		public Vector3 InverseTransformDirection(Vector3 _direction) => Quaternion.Inverse(rotation) * _direction;

		public void Rotate(Vector3 _eulerAngles, Space _relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(_eulerAngles);
			if (_relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}

		// Unity 4's obsolete overloads: the angle is in radians; RotateAround takes a world axis, RotateAroundLocal a local one.
		public void RotateAround(Vector3 _axis, float _angle) => rotation = Quaternion.AngleAxis(_angle * Mathf.Rad2Deg, _axis) * rotation;
		public void RotateAroundLocal(Vector3 _axis, float _angle) => m_localRotation = m_localRotation * Quaternion.AngleAxis(_angle * Mathf.Rad2Deg, _axis);

		public void LookAt(Vector3 _worldPosition)
		{
			Vector3 dir = _worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir);
		}
	}
}
