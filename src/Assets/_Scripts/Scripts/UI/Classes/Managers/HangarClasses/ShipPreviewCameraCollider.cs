/*
 * Forwards pointer events from this collider to a ShipPreviewCamera. Hover sets the camera's
 * MouseOver flag, and dragging feeds the MouseRight/MouseUp axes into RotateShip.
 */
using UnityEngine;

//========================================================
// Projection stuff
public class ShipPreviewCameraCollider : MonoBehaviour
{
	#region attributes
	public ShipPreviewCamera PreviewCamera;
	#endregion


	#region MonoBehaviour
	// Use this for initialization
	void Start()
	{}

	// Update is called once per frame
	void Update()
	{}
	#endregion
	
	#region Events
	/// <summary>
	/// A hover message sets the camera's zoom flag the same way the mouse callbacks below do.
	/// </summary>
	void OnHover(bool _hover)
	{
		if (PreviewCamera)
			PreviewCamera.MouseOver = _hover;
	}
	
	void OnMouseOver()
	{
		if (PreviewCamera)
			PreviewCamera.MouseOver = true;
	}
	
	void OnMouseExit()
	{
		if (PreviewCamera)
			PreviewCamera.MouseOver = false;
	}

	void OnMouseDrag()
	{
		// Horizontal drag drives yaw and vertical drag drives tilt.
		float	horSpeed = Input.GetAxis("MouseRight");
		float	verSpeed = Input.GetAxis("MouseUp");;
	
		PreviewCamera.RotateShip(verSpeed, horSpeed);
	}
	
	#endregion
}
