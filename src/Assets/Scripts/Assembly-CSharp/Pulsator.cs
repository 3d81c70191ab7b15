/*
 * Flashes a material colour. Pulse sets the blend to 1, and Update fades it from PulseColor back
 * to StartColor at PulseSpeed per second. PulseSpeed 2 fades in half a second.
 */
using UnityEngine;

public class Pulsator : MonoBehaviour {
	
	public string ColorName = "_Color";
	
	public Color StartColor = Color.gray;
	public Color PulseColor = Color.white;
	
	public float PulseSpeed = 1;
	
	private Color m_currentColor;
	private float m_colorLerp;
	
	void Start () {
		m_currentColor = StartColor;
		renderer.material.SetColor(ColorName, m_currentColor);
	}
	
	void Update () {
		
		// The material is written only while a fade is running.
		if(m_colorLerp > 0){
			m_colorLerp -= Time.deltaTime * PulseSpeed;
			m_currentColor = Color.Lerp(StartColor, PulseColor, m_colorLerp);
			renderer.material.SetColor(ColorName, m_currentColor);
		}
	}
	
	public void Pulse(){
		m_colorLerp = 1;
	}
}
