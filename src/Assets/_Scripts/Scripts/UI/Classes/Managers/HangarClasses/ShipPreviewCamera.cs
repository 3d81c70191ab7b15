/*
 * Orbits and zooms the hangar preview. Dragging rotates this rig's transform, and the mouse wheel
 * changes the child camera's field of view, but only while MouseOver is set.
 */
using UnityEngine;

//========================================================
// Projection stuff
public class ShipPreviewCamera : MonoBehaviour
{
	#region attributes
	public float	VSpeedModifier = 30.0f;
	public float	HSpeedModifier = 30.0f;

	/// <summary>
	/// Used as Euler angles for the rig's starting rotation, not as a position.
	/// </summary>
	public Vector3	DefaultPos = new Vector3(325.31f, 311.90f, 11.01f);
	
	private float	m_currentFoV;
	public float	DetaultFoV = 20.0f;
	public float	MinFoV = 10.0f;
	public float	MaxFoV = 30.0f;

	private Camera	m_camera;

	private	bool	m_mouseOver;
	#endregion



	#region MonoBehaviour
	void Awake()
	{
		m_camera = GetComponentInChildren<Camera>();
		// The FoV starts at DetaultFoV, and zoom changes move it within MinFoV..MaxFoV.
		m_camera.fieldOfView = m_currentFoV = DetaultFoV;
	}

	// Use this for initialization
	void Start()
	{
		transform.localRotation = Quaternion.Euler(DefaultPos);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_mouseOver)
			UpdateZoom();
	}
	#endregion

	#region private functions
	private void UpdateZoom()
	{
		float wheel = Input.GetAxis("Mouse ScrollWheel");

		if (Mathf.Abs(wheel) > 0.0f)
		{
			// Wheel up narrows the view: FoV 20 with wheel 0.1 gives 19.9. The result is clamped
			// to the Min/Max range.
			m_currentFoV -= wheel;
			if (m_currentFoV > MaxFoV)
				m_currentFoV = MaxFoV;
			else if (m_currentFoV < MinFoV)
				m_currentFoV = MinFoV;
			m_camera.fieldOfView = m_currentFoV;
		}
	}
	#endregion
	
	
	#region public functions
	public void RotateShip(float _verticalSpeed, float _horizontalSpeed)
	{
		Vector3 upVec = Vector3.up;
		
		Vector3 tempRot = transform.localRotation.eulerAngles;
		// When the roll is near 180 or exactly 270, the yaw axis is flipped so a horizontal drag
		// keeps the same on-screen direction.
		if ((tempRot.z > 179.0f && tempRot.z < 181.0f) || tempRot.z == 270.0f)
			upVec = Vector3.up * -1.0f;

		// Handle tilt rotation
		transform.RotateAround(transform.right, _verticalSpeed * Time.deltaTime * VSpeedModifier);

		// Handle horizontal rotation
		transform.RotateAround(upVec, _horizontalSpeed * Time.deltaTime * HSpeedModifier);
	}
	#endregion

	#region Accessors
	public bool MouseOver
	{
		get { return m_mouseOver; }
		set { m_mouseOver = value; }
	}
	#endregion
}
