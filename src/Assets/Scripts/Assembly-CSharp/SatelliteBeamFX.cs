/*
 * Reparents the beam under m_fxWorld and tapers every line from width 10 to 2.
 */
using UnityEngine;

public class SatelliteBeamFX : BeamFX {
	
	private void Awake(){
		
		base.Awake();
		
		transform.parent = m_fxWorld;
		
		for(int i = 0; i < m_lines.Length; i++){
			m_lines[i].SetWidth(10, 2);
		}
	}
	
	private void Update(){
	}
}
