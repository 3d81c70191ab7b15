/*
 * Switches between the regular HUD camera and the registered Oculus cameras on numpad 7, and
 * resets headset orientation on numpad 5. SwitchOculus sets one static flag, disables the HUD
 * camera while the mode is on, and activates or deactivates every registered camera. It also moves
 * each HUD positioner found at Start into its matching layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class OculusManager : MonoBehaviour {
	#region Static Values
	public static OculusCamera OculusCam;
	public static List<OculusCamera> OculusCams = new List<OculusCamera>();
	public static bool OculusMode = false;
	#endregion

	#region Member Variables
	private static OculusPositioner[] m_positioners;
	#endregion

	#region Monobehaviour Methods
	void Awake() {
		// Cameras add themselves in Start, so clearing here in Awake empties old entries without
		// dropping cameras loaded with the same scene.
		OculusCams.Clear();
	}
	
	void Start () {
		m_positioners = Global.HudCamera.Hud.GetComponentsInChildren<OculusPositioner>();

		SwitchOculus(false);
	}
	
	void Update () {
		if (Input.GetKeyDown(KeyCode.Keypad7)) {
			SwitchOculus(!OculusMode);
		}

		if (Input.GetKeyDown(KeyCode.Keypad5)) {
			CenterView();
		}
	}
	#endregion

	#region Static Methods
	public static void SwitchOculus(bool _enabled) {
		Debug.Log("Set Oculus Mode : " + _enabled);

		OculusMode = _enabled;

		Global.HudCamera.camera.enabled = !OculusMode;

		for (int i = 0; i < OculusCams.Count; i++) {
			OculusCams[i].gameObject.SetActive(OculusMode);
		}

		for (int i = 0; i < m_positioners.Length; i++) {
			m_positioners[i].SwitchTransform(OculusMode);
		}
	}

	public static void CenterView() {
		OVRDevice.ResetOrientation(0);
	}
	#endregion
}
