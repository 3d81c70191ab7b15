/*
 * Draws a beam from this object to a target point using a line and three particle systems found
 * under fixed child paths. SetLine turns the object toward the target, stretches the line, stores
 * the squared reach and moves both explosion effects to the end point. LateUpdate then cuts short
 * ray particles beyond that reach and counts down TimeToLive.
 */
using UnityEngine;

public class LineCastFX : GraphicFX {
	
	private bool m_hitting;
	
	private LineRenderer m_line;
	private ParticleSystem m_ray;
	private ParticleSystem m_explosion;
	private ParticleSystem m_explosionHit;
	
	private float m_maxDistanceSqr;
	
	private float m_originalLifeTime;
	
	public bool SimulateRayOnFire = true;
	
	public bool SimulateAtOriginalLife = false;
	
	private bool m_simulateNextFrame;
	
	public float TimeToLive;
	
	private void Awake(){
		base.Awake();
		
		m_line = transform.Find("NormalGraphics/Line").GetComponent<LineRenderer>();
		
		m_ray = transform.Find("ParticleSystems/Ray").GetComponent<ParticleSystem>();
		m_explosion = transform.Find("ParticleSystems/Explosion").GetComponent<ParticleSystem>();
		m_explosionHit = transform.Find("ParticleSystems/ExplosionHit").GetComponent<ParticleSystem>();
		
		// Cached so the lifetime can be restored one frame after SetActive overrides it.
		m_originalLifeTime = m_ray.startLifetime;
		
		SetActive(false);
		
		TimeToLive = 0;
	}

	private void LateUpdate(){
		if(m_ray.particleCount >= 0){
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_ray.particleCount];
			int particleCount = m_ray.GetParticles(particles);
			
			for(int i = particleCount - 1; i >= 0; i--){
				// Squared magnitudes avoid a square root per particle; the second check skips
				// particles already fading.
				if(particles[i].position.sqrMagnitude > m_maxDistanceSqr && particles[i].lifetime > 0.1f){
					particles[i].lifetime = particles[i].position.sqrMagnitude - m_maxDistanceSqr > 2 ? 0 : 0;
				}
			}
			
			m_ray.SetParticles(particles, particleCount);
			
			if(m_simulateNextFrame) {
				m_simulateNextFrame = false;
				// The fire-time lifetime lasts one frame only, so later particles use the cached
				// value.
				m_ray.startLifetime = m_originalLifeTime;
			}
			
			// The first activation sets 0.1, so the effect turns itself off after about 0.1 s of
			// frames.
			if((TimeToLive -= Time.deltaTime) < 0) {
				SetActive(false);
			}
		}
	}
	
	public override void SetActive(bool _active){
		if(!_active){
			if(m_ray.particleCount >= 0){
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_ray.particleCount];
				int particleCount = m_ray.GetParticles(particles);
				
				for(int i = particleCount - 1; i >= 0; i--){
					// A short lifetime lets existing particles fade, and a zero start lifetime
					// keeps new ones from living.
					particles[i].lifetime = 0.1f;
				}
				
				m_ray.startLifetime = 0;
	
				m_ray.SetParticles(particles, particles.Length);
			}

		}else if(!LastActive){
			m_simulateNextFrame = true;
			TimeToLive = 0.1f;
			
			if(SimulateRayOnFire){
				// Lifetime is reach divided by speed, so particles just reach the target: squared
				// reach 95 and speed 20 give about 9.75 / 20 ≈ 0.49 s.
				m_ray.startLifetime = SimulateAtOriginalLife ? m_originalLifeTime : Mathf.Sqrt(m_maxDistanceSqr) / m_ray.startSpeed;
			}
		}
		
		base.SetActive(_active);
	}
	
	public void SetMaxDistance(float _distanceSqr){
		// The 5 comes off the squared distance: a target 10 away gives 100 - 5 = 95.
		m_maxDistanceSqr = _distanceSqr - 5;
	}
	
	public override void SetLine(Vector3 _position, bool _hitPoint){
		
		Vector3 diff = _position - transform.position;
		
		// Turning first puts the target on the local forward axis, so InverseTransformPoint uses
		// the new rotation.
		transform.forward = diff;
		
		Vector3 localposition = transform.InverseTransformPoint(_position);
		
		m_line.SetPosition(1, localposition);
		
		SetMaxDistance(diff.sqrMagnitude);
		
		if(m_hitting != _hitPoint){
			m_hitting = _hitPoint;
		}

		if(!m_explosionHit.isPlaying && m_hitting){
			m_explosionHit.Play();
			
		}else if(m_explosionHit.isPlaying && !m_hitting){
			m_explosionHit.Stop();
		}
		
		m_explosionHit.transform.localPosition = localposition;
		m_explosion.transform.localPosition = localposition;
	}
}
