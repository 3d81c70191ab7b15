/*
 * Bends a particle trail when this object turns. Each frame the change in forward direction is
 * negated, scaled by Lateness and turned into local space. Every live particle is then pushed by
 * that amount times its age. Older particles therefore lag further behind.
 */
using UnityEngine;

public class ParticleLocalTrail : MonoBehaviour {
	
	public float Lateness = 20;
	
	private ParticleSystem m_particleSystem;
	private Vector3 m_previousForward;
	private Vector3 m_forwardDelta;
	private Vector3 m_movement;
	
	private void Start(){
		m_particleSystem = GetComponent<ParticleSystem>();
	}
	
	private void Update(){
		
		m_forwardDelta = transform.forward - m_previousForward;
		
		m_movement = -m_forwardDelta * Lateness;
		
		m_movement = transform.InverseTransformDirection(m_movement);
		
		// Skipped when nothing is alive or the object did not rotate.
		if(m_particleSystem.particleCount > 0 && m_forwardDelta != Vector3.zero){
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_particleSystem.particleCount];

			m_particleSystem.GetParticles(particles);
			
			for(int i = m_particleSystem.particleCount - 1; i >= 0; i--){
				// Age is startLifetime minus remaining lifetime. With Lateness 20 and a forward
				// change of 0.01, a particle 0.5 s old moves 0.1.
				particles[i].position = particles[i].position + m_movement * (particles[i].startLifetime - particles[i].lifetime);
			}

			m_particleSystem.SetParticles(particles, particles.Length);
		}
		
		m_previousForward = transform.forward;
	}
}
