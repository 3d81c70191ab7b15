/*
 * Drives a TrailRenderer through restart, clear and fade. Clear stores the trail time and sets it
 * to 0. Update restores the stored time once StartDelay has passed since Restart. StartFading lets
 * the trail run out and then disables it.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class PermanentTrail : MonoBehaviour {
	
	public float StartDelay;
	private float m_startDelayTimer;
	
	public bool Started = false;
	
	private TrailRenderer m_trailRenderer;
	
	private bool m_fading;
	private float m_fadeTimer;
	
	private float m_trailTime;
	
	private void Awake(){
		m_trailRenderer = GetComponent<TrailRenderer>();
		
		if(m_trailRenderer){
			m_trailTime = m_trailRenderer.time;
		}
	}
	
	private void Update(){
		
		// A StartDelay of 0 restores the time at once. Otherwise the timer first counts up to
		// StartDelay.
		if(StartDelay == 0 || m_startDelayTimer >= StartDelay){
			m_trailRenderer.time = m_trailTime;
		}else if(StartDelay != 0 && m_startDelayTimer < StartDelay){
			m_startDelayTimer += Time.deltaTime;
		}
		
		if(m_fadeTimer > 0){
			m_fadeTimer -= Time.deltaTime;
		}
		
		// The timer must pass below zero. With a trail time of 2, for example, the renderer
		// switches off 2.05 s after StartFading.
		if(m_fading && m_fadeTimer < 0 && m_trailRenderer.enabled){
			
			Started = false;
			
			m_fadeTimer = 0;
			m_trailRenderer.enabled = false;
		}
	}
	
	public void StartFading(){
		if(m_trailRenderer){
			m_fading = true;
			// The extra 0.05 s gives the last points time to expire before the renderer is
			// disabled.
			m_fadeTimer = m_trailRenderer.time + 0.05f;
		}
	}
	
	public void Restart(){
		Started = true;

		m_startDelayTimer = 0;
		
		if(m_trailRenderer){
			m_fading = false;
			m_trailRenderer.enabled = true;
		}
	}
	
	public void Clear(){
		if(m_trailRenderer){
			m_trailTime = m_trailRenderer.time;
			m_trailRenderer.time = 0;
		}
	}
}
