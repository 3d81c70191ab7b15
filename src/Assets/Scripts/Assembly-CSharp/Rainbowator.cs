/*
 * Cycles a material colour through Colors over TotalTime seconds. The cycle loops, or with
 * PingPong it runs forward then backward. The material is written only while the renderer is
 * visible, at most about every 0.0333 s.
 */
using UnityEngine;

public class Rainbowator : MonoBehaviour {
	
	private const float UPDATE_TIME = 0.0333f;
	
	public string ColorName = "_TintColor";
	
	public bool PingPong;
	
	public Color[] Colors;
	
	public float TotalTime;
	
	private float m_lerp = 0;
	
	private bool m_ping = true;
	
	private float m_updateTimer;
	
	private void Update(){
	
		m_lerp += ((m_ping) ? Time.deltaTime : -Time.deltaTime) / TotalTime;
		
		// Looping wraps m_lerp to 0. PingPong instead clamps it to 0–1 and reverses direction.
		if((m_lerp >= 1) || (PingPong && m_lerp <= 0)){
			if(!PingPong){
				m_lerp = 0;
			}else{
				m_ping = !m_ping;
				
				m_lerp = Mathf.Clamp(m_lerp, 0f, 1f);
			}
		}
		
		m_updateTimer -= Time.deltaTime;
		
		if(m_updateTimer <= 0){
			if(renderer.isVisible){
				renderer.material.SetColor(ColorName, ProcessColor());
			}
			
			// Adding rather than assigning carries a late frame's overshoot into the next wait.
			m_updateTimer += UPDATE_TIME;
		}
	}
	
	private Color ProcessColor(){
		// Looping with 4 colours gives 0.25 per segment, and m_lerp 0.6 blends Colors[2] into
		// Colors[3] by 0.4. PingPong has one segment fewer and never blends the last colour back
		// into the first.
		float colorIntervals = 1.0f / (PingPong ? Colors.Length - 1 : Colors.Length);
		
		for(int i = 0; i < Colors.Length; i++){
			if(m_lerp < (colorIntervals * (i + 1)) && m_lerp > (colorIntervals * i)){
				return Color.Lerp(Colors[i], (i == Colors.Length - 1) ? Colors[0] : Colors[i + 1], (m_lerp - (colorIntervals * i)) / colorIntervals);
			}
		}
		
		return Colors[0];
	}
}
