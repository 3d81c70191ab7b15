using UnityEngine;

public class HudCameraGlobalEnable : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		if (!Global.HudEnabled) {
			if (camera.enabled) {
				camera.enabled = false;
			}
		} else if (!camera.enabled) {
			camera.enabled = true;
		}
	}
}
