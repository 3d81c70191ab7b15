/*
 * Moves the child PermanentTrail under "FXWorld" on the first Update and copies this object's
 * position onto it each frame. Enabling clears and restarts the trail. Disabling fades it in
 * place.
 */
using UnityEngine;

public class PermanentTrailRenderer : MonoBehaviour {
	
	private PermanentTrail m_permanentTrail;
		
	private void Start(){
	}
	
	private void Update(){
		
		if(!m_permanentTrail){
			m_permanentTrail = GetComponentInChildren<PermanentTrail>();
			m_permanentTrail.transform.parent = GameObject.Find("FXWorld").transform;
		}
		
		if(m_permanentTrail.transform.position != transform.position){
			m_permanentTrail.transform.position = transform.position;
		}
	}
	
	private void OnEnable(){
		if(m_permanentTrail){
			// Clear comes first so the trail time is zeroed before drawing resumes. Restart then
			// waits out StartDelay before restoring it.
			m_permanentTrail.Clear();
			m_permanentTrail.Restart();
		}
	}
	
	private void OnDisable(){
		if(m_permanentTrail){
			m_permanentTrail.StartFading();
		}
	}
}
