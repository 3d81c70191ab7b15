/*
 * Deactivates the particle system's object as soon as it is active with no live particles. This
 * includes a system that has not emitted yet.
 */
using UnityEngine;

public class ParticleSystemAutoDisable : MonoBehaviour {
	
	private ParticleSystem m_system;
	
	private void Awake(){
		m_system = particleSystem;
	}
	
	private void Update(){
		if(m_system.gameObject.activeSelf == true && m_system.particleCount == 0){
			m_system.gameObject.SetActive(false);
		}
	}
	
}
