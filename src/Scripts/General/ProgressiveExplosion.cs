/*
 * Grows an explosion volume after a delay. TriggerExplosion resets the scale and arms a countdown;
 * when it ends, Update enables the child collider, plays the optional particles and scales each
 * axis toward MaxSize at one shared rate. The collider is disabled again once DeploymentTime has
 * passed. Hits reported by the child collider go to the manager set through SetManager.
 */
using UnityEngine;

public class ProgressiveExplosion : Photon.MonoBehaviour {
	#region Public Variables
	public bool Trigger = false;
	public bool Explode = false;

	public Vector3 MaxSize;
	protected Vector3 m_startingScale;
	protected Vector3 m_currentScale;
	
	public float ActivationDelayTime;
	protected float m_activationDelayTimer;

	public float DeploymentTime;
	protected float m_deploymentPerSec;
	protected float m_deploymentTimer;

	public float DamageRatio = 1.0f;
	#endregion

	#region Member Variables
	protected ProgressiveExplosionManager m_manager;

	protected ProgressiveExplosionCollider m_explosionCollider;
	protected ParticleSystem m_particleSystem;
	#endregion
	
	#region Monobehaviour Methods
	void Start () {
		m_startingScale = transform.localScale;

		float max = MaxSize.x;
		if (MaxSize.y > max) {
			max = MaxSize.y;
		}
		if (MaxSize.z > max) {
			max = MaxSize.z;
		}

		if (max > 0) {
			// The rate makes the largest axis reach its maximum at DeploymentTime; e.g. MaxSize
			// (2,4,1) with DeploymentTime 2 gives 2 units per second. If every axis is zero or
			// less, the rate stays zero.
			m_deploymentPerSec = max / DeploymentTime;
		}
	
		m_explosionCollider = GetComponentInChildren<ProgressiveExplosionCollider>();
		// The collider stays off until the activation delay ends.
		m_explosionCollider.collider.enabled = false;

		Transform part = transform.Find("ExplosionParticles");
		if (part) {
			m_particleSystem = part.GetComponent<ParticleSystem>();
		}
	}
	
	void Update () {
		if (Trigger) {
			m_activationDelayTimer -= Time.deltaTime;
			if (m_activationDelayTimer <= 0) {
				Trigger = false;
				Explode = true;
				m_explosionCollider.collider.enabled = true;

				if (m_particleSystem) {
					m_particleSystem.Play();
				}
			}
		}

		if (Explode && m_deploymentTimer < DeploymentTime) {
			m_deploymentTimer += Time.deltaTime;

			// Every axis uses the same size, each capped at its own maximum: in the example, at
			// one second the size is 2, giving scale (2,2,1).
			float currentSize = m_deploymentPerSec * m_deploymentTimer;

			m_currentScale = transform.localScale;

			if (currentSize < MaxSize.x) {
				m_currentScale.x = currentSize;
			} else {
				m_currentScale.x = MaxSize.x;
			}

			if (currentSize < MaxSize.y) {
				m_currentScale.y = currentSize;
			} else {
				m_currentScale.y = MaxSize.y;
			}

			if (currentSize < MaxSize.z) {
				m_currentScale.z = currentSize;
			} else {
				m_currentScale.z = MaxSize.z;
			}

			transform.localScale = m_currentScale;
		} else if (Explode && m_deploymentTimer > DeploymentTime) {
			// Reached once the timer passes DeploymentTime: damage turns off while the explosion
			// keeps its final scale.
			m_explosionCollider.collider.enabled = false;
		}
	}
	#endregion
	
	#region External Methods
	public void TriggerExplosion() {
		Explode = false;
		m_explosionCollider.collider.enabled = false;

		Trigger = true;
		m_deploymentTimer = 0f;
		transform.localScale = m_startingScale;

		m_activationDelayTimer = ActivationDelayTime;
	}
	#endregion

	#region Properties
	public ProgressiveExplosionManager Manager {
		get {
			return m_manager;
		}
	}
	#endregion
	
	#region Interal Methods
	public void SetManager(ProgressiveExplosionManager _manager) {
		m_manager = _manager;
	}
	#endregion
}
