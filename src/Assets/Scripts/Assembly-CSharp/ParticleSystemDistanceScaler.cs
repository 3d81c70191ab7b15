/*
 * Scales a particle system with its distance from the main camera. The GetLerpValue of that
 * distance between Distance.x and Distance.y blends transform scale, start size and, optionally,
 * start speed. The Lerp calls clamp this blend to 0–1.
 */
using UnityEngine;

public class ParticleSystemDistanceScaler : MonoBehaviour {
	
	public Vector2 Distance;
	
	public Vector2 Scale;
	public Vector2 ParticleSize;
	
	public Vector2 ParticleSpeed;
	
	private Transform m_camera;
	
	private float m_distToCamera;
	private float m_distLerp;
	
	private ParticleSystem m_particleSystem;
	
	private void Awake(){
		m_particleSystem = GetComponent<ParticleSystem>();	
	}
	
	private void Start(){
	}
	
	private void Update(){
		
		// The camera is reacquired whenever it is missing or inactive, but only once the local
		// player has a ship and Global.MainCamera exists.
		if(m_camera == null || !m_camera.gameObject.activeInHierarchy){
			if(ConnectedShipList.LocalPlayer.PlayerCurrentShip != null && Global.MainCamera != null){
				m_camera = Global.MainCamera.transform;
			}
		}
		
		// Does nothing while no particles are alive.
		if(m_camera != null && m_particleSystem.particleCount > 0){
			m_distToCamera = Vector3.Magnitude(transform.position - m_camera.position);
			m_distLerp = m_distToCamera.GetLerpValue(Distance.x, Distance.y);
			m_particleSystem.transform.localScale = Vector3.Lerp(new Vector3(Scale.x, Scale.x, Scale.x), new Vector3(Scale.y, Scale.y, Scale.y), m_distLerp);
			
			m_particleSystem.startSize = Mathf.Lerp(ParticleSize.x, ParticleSize.y, m_distLerp);
			// A ParticleSpeed.x of 0 leaves the system's start speed untouched.
			if(ParticleSpeed.x != 0){
				m_particleSystem.startSpeed = Mathf.Lerp(ParticleSpeed.x, ParticleSpeed.y, m_distLerp);
			}
		}
	}
}
