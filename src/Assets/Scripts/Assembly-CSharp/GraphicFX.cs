/*
 * Drives a visual effect built from up to three child groups that Awake finds by name:
 * NormalGraphics, ParticleSystems and FXSystems. SetActive switches any one group or all of them.
 * Update makes the effect follow PosFollow and, when AutoDeactivate is set, switches off particle
 * objects that have run out of particles once a grace period has passed. The multiplier array
 * keeps the same indices as the particle array, so speed and lifetime scaling can be divided back
 * out and applied again.
 */
using UnityEngine;

public class GraphicFX : MonoBehaviour {
	
	public bool AutoDeactivate;
	
	protected Transform m_fxWorld;
	public Transform PosFollow;
	
	protected Transform m_normalGraphics;
	
	protected Transform m_particleSystemsParent;
	protected bool m_hasParticleSystems;
	protected ParticleSystem[] m_particleSystems;
	/// <summary>
	/// One entry per particle system at the same index, holding the multiplier last applied to that
	/// system.
	/// </summary>
	protected ParticleSystemMultipliers[] m_particleSystemsMultipliers;
	
	public bool LastActive = true;
	
	protected Transform m_fxSystemsParent;
	protected bool m_hasFXSystems;
	protected FXSystem[] m_fxSystems;
	
	public float DisablingTime = 0.5f;
	/// <summary>
	/// Counts down from DisablingTime after each SetActive call that reaches the particle systems.
	/// Auto-deactivation waits until it reaches zero, because a system that has just been played
	/// may still have zero particles.
	/// </summary>
	protected float m_disablingTimer;
	/// <summary>
	/// Set once every particle entry is null or inactive. This stops the Update scan until
	/// SetActive(true) clears it.
	/// </summary>
	protected bool m_allSystemsDisabled = false;
	
	public bool SoundEnabled = true;
	
	protected void Awake(){
		
		// m_fxWorld stays null when the scene has no object named FXWorld.
		GameObject fxWorld = GameObject.Find("FXWorld");
		if(fxWorld){
			m_fxWorld = fxWorld.transform;
		}
		
		// Normal graphics
		m_normalGraphics = transform.Find("NormalGraphics");
		
		// Particle systems
		m_particleSystemsParent = transform.Find("ParticleSystems");
		if(m_particleSystemsParent){
			m_particleSystems = m_particleSystemsParent.GetComponentsInChildren<ParticleSystem>();
			
			// An empty ParticleSystems child leaves m_hasParticleSystems false, so the color and
			// multiplier setters do nothing. Methods that only test m_particleSystems for null
			// still loop over the empty array.
			m_hasParticleSystems = m_particleSystems != null && m_particleSystems.Length > 0;
			
			if(m_hasParticleSystems){
				m_particleSystemsMultipliers = new ParticleSystemMultipliers[m_particleSystems.Length];
				for (int i = 0; i < m_particleSystemsMultipliers.Length; i++) {
					m_particleSystemsMultipliers[i] = new ParticleSystemMultipliers();
				}
			}
		}
		
		// FXSystems
		m_fxSystemsParent = transform.Find("FXSystems");
		if(m_fxSystemsParent) {
			m_fxSystems = m_fxSystemsParent.GetComponentsInChildren<FXSystem>();
			
			m_hasFXSystems = m_fxSystems != null && m_fxSystems.Length > 0;
		}
	}
	
	protected void Start(){
	}
	
	protected void Update(){
		
		if(PosFollow && transform.position != PosFollow.position){
			transform.position = PosFollow.position;
		}
		
		if(m_disablingTimer > 0){
			m_disablingTimer -= Time.deltaTime;
		}
		
		if(!m_allSystemsDisabled && m_particleSystems != null && AutoDeactivate && m_disablingTimer <= 0){
			ParticleSystem system;
			
			int allDisabled = 0;

			// Get the particle count, if no particles then deactivate system
			for(int i = m_particleSystems.Length - 1; i >= 0; i--){
				system = m_particleSystems[i];
				if(system != null && system.gameObject.activeInHierarchy){
					if(system.particleCount == 0 && system.gameObject.activeInHierarchy){
						system.gameObject.SetActive(false);
						system.enableEmission = false;
					}
				}else{
					allDisabled++;
				}
			}
			if(allDisabled >= m_particleSystems.Length){
				m_allSystemsDisabled = true;
			}
		}
	}
	
	/// <summary>
	/// _affects picks what changes: 0 means all groups, 1 NormalGraphics, 2 the particle systems, 3
	/// the FXSystems. LastActive is stored whatever the value.
	/// </summary>
	public virtual void SetActive(bool _active, int _affects){
		
		LastActive = _active;
		
		if(_affects == 0 || _affects == 1){
			if(m_normalGraphics){
				m_normalGraphics.gameObject.SetActive(_active);
			}
		}
		
		if(_affects == 0 || _affects == 2){
			if(m_particleSystems != null){
				// Restarts the grace period for both starting and stopping, so Update does not
				// switch off a system in the same frame it is played.
				m_disablingTimer = DisablingTime;
				
				for(int i = 0; i < m_particleSystems.Length; i++){
					if(_active){
						if(!m_particleSystems[i].gameObject.activeInHierarchy){
							m_particleSystems[i].gameObject.SetActive(true);
						}
						m_particleSystems[i].enableEmission = true;
						m_particleSystems[i].Play(true);
						m_allSystemsDisabled = false;
						
					}else{
						// Inactive particle objects are switched back on before being stopped, so
						// after a stop every particle object is active.
						if(!m_particleSystems[i].gameObject.activeInHierarchy){
							m_particleSystems[i].gameObject.SetActive(true);
						}
						m_particleSystems[i].Stop(true);
						m_particleSystems[i].enableEmission = false;
					}
				}
			}
		}
		
		if(_affects == 0 || _affects == 3){
			if(m_hasFXSystems){
				foreach(FXSystem system in m_fxSystems){
					if(_active){
						system.Play(true);
					}else{
						system.Stop(true);
					}
				}
			}
		}
	}
	
	public virtual void SetActive(bool _active){
		SetActive(_active, 0);
	}
	
	public virtual void SetParticleSystemsColor(string _name, Color _color){
		if(m_hasParticleSystems){
			for(int i = 0; i < m_particleSystems.Length; i++){
				m_particleSystems[i].renderer.material.SetColor(_name, _color);
			}
		}
	}
	
	/// <summary>
	/// Each system's current multiplier is divided out before the new one is applied. Example:
	/// startSpeed 10 with a stored multiplier of 2 becomes 5, then 15 with a new multiplier of 3.
	/// </summary>
	public virtual void SetParticleSystemsSpeedMultiplier(float _multiplier){
		if(m_hasParticleSystems){
			for(int i = 0; i < m_particleSystems.Length; i++){
				m_particleSystems[i].startSpeed /= m_particleSystemsMultipliers[i].Speed;
				
				m_particleSystemsMultipliers[i].Speed = _multiplier;
				
				m_particleSystems[i].startSpeed *= _multiplier;
			}
		}
	}
	
	/// <summary>
	/// Works the same way as the speed setter, but on startLifetime.
	/// </summary>
	public virtual void SetParticleSystemsLifeTimeMultiplier(float _multiplier){
		if(m_hasParticleSystems){
			for(int i = 0; i < m_particleSystems.Length; i++){
				m_particleSystems[i].startLifetime /= m_particleSystemsMultipliers[i].LifeTime;
				
				m_particleSystemsMultipliers[i].LifeTime = _multiplier;
				
				m_particleSystems[i].startLifetime *= _multiplier;
			}
		}
	}
	
	public virtual void SetLine(Vector3 _position, bool _hitPoint = false){
	}
	
	public virtual bool IsParticlesPlaying(){
		if(m_particleSystems != null){
			for(int i = 0; i < m_particleSystems.Length; i++){
				if(m_particleSystems[i].isPlaying){
					return true;
				}
			}
		}
		return false;
	}
	
	public virtual void SetParticleSystemsActive(bool _active){
		if(m_particleSystems != null){
			for(int i = 0; i < m_particleSystems.Length; i++){
				if(m_particleSystems[i].gameObject.activeInHierarchy != _active){
					m_particleSystems[i].gameObject.SetActive(_active);
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike IsParticlesPlaying, this checks for live particles, so it stays true while a stopped
	/// system's particles finish.
	/// </summary>
	public virtual bool AreParticleSystemsActive(){
		if(m_particleSystems != null){
			for(int i = 0; i < m_particleSystems.Length; i++){
				if(m_particleSystems[i].particleCount > 0){
					return true;
				}
			}
		}
		return false;
	}
	
	public virtual void ClearParticleSystem(){
		if(m_particleSystems == null){
			return;
		}
		for(int i = 0; i < m_particleSystems.Length; i++){
			m_particleSystems[i].Clear();
		}
	}
}
