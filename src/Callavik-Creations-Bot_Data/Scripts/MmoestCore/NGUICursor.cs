/*
 * Registers itself as Global.NGUICursor and, each frame, moves to the mouse position converted
 * from RefCamera's viewport into HUD coordinates, offset by -2 on z.
 */
using UnityEngine;

public class NGUICursor : MonoBehaviour {

	public Camera RefCamera;

	private void Awake()
	{
		Global.NGUICursor = this;
	}

	private void Update() 
	{
		if (RefCamera)
		{
			transform.localPosition = AimingArea.ConvertViewPortToHudCameraPos(RefCamera.ScreenToViewportPoint(Input.mousePosition)) + new Vector3(0, 0, -2);

		}
	}
}
