// Stand-in for UnityEngine.Camera (Unity 4 engine): real perspective projections, nothing rendered; not the real engine.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_aspect;

		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		/// <summary>
		/// Writes into this array take effect here; Unity returns a copy that must be assigned
		/// back.
		/// </summary>
		public float[] layerCullDistances = new float[32];
		public RenderTexture targetTexture;

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		// Width over height of the target unless set.
		public float aspect { get { return m_aspect > 0f ? m_aspect : (float)pixelWidth / pixelHeight; } set { m_aspect = value; } }

		// x, y in 0..1 across the view (bottom-left 0,0), z the distance in front of the camera along its forward axis.
		public Vector3 WorldToViewportPoint(Vector3 _position)
		{
			Vector3 d = transform.InverseTransformDirection(_position - transform.position);
			float t = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + 0.5f * d.x / (d.z * t * aspect), 0.5f + 0.5f * d.y / (d.z * t), d.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 _position) { return ViewportToScreenPoint(WorldToViewportPoint(_position)); }
		public Vector3 ViewportToScreenPoint(Vector3 _position) { return new Vector3(_position.x * pixelWidth, _position.y * pixelHeight, _position.z); }
		public Vector3 ScreenToViewportPoint(Vector3 _position) { return new Vector3(_position.x / pixelWidth, _position.y / pixelHeight, _position.z); }
	}
}
