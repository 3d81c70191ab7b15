/*
 * Keeps a child particle system under "FXWorld" and copies this object's position and forward onto
 * it every frame. Enabling this object plays the system and disabling stops it, leaving the
 * detached system in place.
 */
using UnityEngine;

public class PermanentParticleSystem : MonoBehaviour {
	
	private ParticleSystem m_particleSystem;
	
	void Start () {
		
	}
	
	void Update () {
		
		// Found lazily on the first Update. An OnEnable that runs before then skips Play.
		if(!m_particleSystem){
			m_particleSystem = GetComponentInChildren<ParticleSystem>();
			m_particleSystem.transform.parent = GameObject.Find("FXWorld").transform;
		}
		
		if(m_particleSystem.transform.position != transform.position){
			m_particleSystem.transform.position = transform.position;
		}
		
		if(m_particleSystem.transform.forward != transform.forward){
			m_particleSystem.transform.forward = transform.forward;
		}
	}
	
	private void OnEnable(){
		if(m_particleSystem){
			m_particleSystem.Play(true);
		}
	}
	
	private void OnDisable(){
		if(m_particleSystem){
			m_particleSystem.Stop(true);
		}
	}
}
