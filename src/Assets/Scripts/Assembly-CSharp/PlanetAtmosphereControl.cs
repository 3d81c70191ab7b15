/*
 * Each frame passes the atmosphere material the camera's world position and the normalized
 * direction from this object to the light.
 */
using UnityEngine;

public class PlanetAtmosphereControl : MonoBehaviour {

	public Transform CameraTrans;
	public Transform LightTrans;
	
	void Start () {
	}
	
	void Update () {
		
		renderer.material.SetVector("_CameraPosition", CameraTrans.position);
		
		renderer.material.SetVector("_LightDir", (LightTrans.position - transform.position).normalized);
	}
}
