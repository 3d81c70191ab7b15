/*
 * Each camera adds itself to the manager's shared list in Start, and a camera flagged as main also
 * becomes the manager's single main camera during Awake.
 */
using UnityEngine;

public class OculusCamera : MonoBehaviour {
	#region Public Variables
	public bool IsMainCamera = false;
	#endregion

	#region Public Variables
	public OVRCameraController Controller;
	#endregion

	#region Monobehaviour Methods
	void Awake() {
		if (IsMainCamera) {
			OculusManager.OculusCam = this;
		}

		Controller = GetComponent<OVRCameraController>();
	}

	void Start () {
		OculusManager.OculusCams.Add(this);
	}
	
	void Update () {
	
	}
	#endregion
}
