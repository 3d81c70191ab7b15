/*
 * Moves every live particle by how far Parent has moved since the last frame, so the particles
 * travel with Parent while otherwise simulating on their own.
 */
using UnityEngine;

public class ParticleWorldLocal : MonoBehaviour {
	
	public Transform Parent;
	
	private ParticleSystem m_particleSystem;
	private Vector3 m_previousPos;
	private Vector3 m_posDelta;
	
	private void Start(){
		m_particleSystem = GetComponent<ParticleSystem>();
	}
	
	private void Update(){
		
		if(!Parent) return;
		// m_previousPos starts at zero, so the first pass with particles can shift them by
		// Parent's whole position.
		m_posDelta = Parent.position - m_previousPos;
		
		if(Parent && m_particleSystem.particleCount > 0 && m_posDelta != Vector3.zero){
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_particleSystem.particleCount];

			m_particleSystem.GetParticles(particles);
			
			for(int i = m_particleSystem.particleCount - 1; i >= 0; i--){
				particles[i].position = particles[i].position + m_posDelta;
			}

			m_particleSystem.SetParticles(particles, particles.Length);
		}
		
		m_previousPos = Parent.position;
	}
}
