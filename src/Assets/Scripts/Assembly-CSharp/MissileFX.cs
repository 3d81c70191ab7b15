/*
 * Turns GraphicFX activation into a missile lifecycle. SetActive(true) fires, SetActive(false)
 * explodes, and IsFired tracks which happened last. Optional start, travel and end audio are
 * looked up in Awake among child objects. The effect then starts hidden.
 */
using UnityEngine;

public class MissileFX : GraphicFX {
	
	private AudioSourceController m_startAudio;
	private AudioSourceController m_travelAudio;
	private AudioSourceController m_endAudio;
	
	private bool m_fired;
	
	private void Awake(){
		base.Awake();
		
		Transform soundTransform = transform.Find("StartAudio");
		
		if(soundTransform){
			m_startAudio = soundTransform.GetComponent<AudioSourceController>();
			// Detached from the missile so the launch sound stays where it was played. Fire moves
			// it to the missile first.
			m_startAudio.transform.parent = GameObject.Find("FXWorld").transform;
		}
		
		// The travel sound sits under the projectile graphics, so it moves with them.
		soundTransform = m_normalGraphics.Find("Projectile");
		if(soundTransform){
			m_travelAudio = soundTransform.GetComponent<AudioSourceController>();
		}
		
		soundTransform = transform.Find("EndAudio");
		if(soundTransform){
			m_endAudio = soundTransform.GetComponent<AudioSourceController>();
		}
		
		// Calls the base directly so hiding at startup does not run Explode and play the end
		// sound.
		base.SetActive(false);
	}
	
	private void Update(){
		base.Update();
	}
	
	public override void SetActive(bool _active){
		
		if(_active){
			Fire();
		}else{
			Explode();
		}
	}
	
	public bool IsFired{
		get{
			return m_fired;
		}
	}
	
	private void Fire(){
		
		m_fired = true;
		
		if(m_startAudio != null){
			m_startAudio.transform.position = transform.position;
			m_startAudio.Play();
		}
		
		base.SetActive(true);
		
		if(m_travelAudio != null){
			m_travelAudio.Play();
		}
	}
	
	private void Explode(){
		// The graphics are hidden first, then the end sound starts and the travel sound stops.
		base.SetActive(false);
		
		m_fired = false;
		
		if(m_endAudio != null){
			m_endAudio.Play();
		}
		
		if(m_travelAudio != null){
			m_travelAudio.Stop();
		}
	}
}
