/*
 * Writes the normalized direction from the planet renderer to this object into _AtmoDir on the
 * planet's shared material.
 */
using UnityEngine;

public class PlanetAtmosphereRef : MonoBehaviour {
	
	public Renderer PlanetRenderer;
	
	private void Update(){
		
		if(PlanetRenderer && PlanetRenderer.material){
			PlanetRenderer.sharedMaterial.SetVector("_AtmoDir", (transform.position - PlanetRenderer.transform.position).normalized);
		}
	}
}
