/*
 * A networked mine that, once fired, stops in place, grows its graphics over DeployTime, arms a
 * detection sphere, and then chases an eligible target that touches it. Firing runs InitDeploying,
 * and Update drives the grow timer. State changes are broadcast through the SendDeployState RPC,
 * so every peer applies the same collider, movement and graphics settings. Only the local player's
 * server-shot mine reacts to collisions and requests the next state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mine : Projectile
{
	/// <summary>
	/// The values are sent as ints through SendDeployState.
	/// </summary>
	public enum MineState
	{
		Deploying,
		Deployed,
		Stalking
	}

	/// <summary>
	/// Update interpolates the graphics scale between these values during deployment.
	/// </summary>
	protected const float STARTING_SCALE		= 0.1f;
	protected const float DEPLOYED_SCALE		= 2f;

	public bool	ShowDetectionCollider			= false;
	public int StalkingSpeed					= 75000;
	public float DeployTime						= 0.1f;
	/// <summary>
	/// During deployment this is set as the sphere radius. Once the mine is Deployed, it becomes
	/// the collider's local scale instead.
	/// </summary>
	protected float	m_deployedDetectionRadius	= 50f;
	protected float	m_detonationDetectionRadius	= 2f;

	protected MineState						m_currentState;
	protected Transform						m_normalGraphicsHolder;
	protected Transform						m_particleGraphicHolder;

	protected float							m_deployingTimer;
	protected float							m_lerpDeployScale;
	protected Collider						m_detonationCollider;

	protected List<Mine>					m_sisterList					= new List<Mine>( );

	// Use this for initialization
	private void Awake()
	{
		base.Awake();
		// Later code dereferences both holders without null checks, so these named children must
		// exist.
		m_normalGraphicsHolder										= m_transform.Find("NormalGraphics");
		m_particleGraphicHolder										= m_transform.Find("ParticleSystems");
	}

	protected void Start()
	{
		base.Start();
		m_particleGraphicHolder.gameObject.SetActive( false );
		CurrentSpeed												= 
		AccelerationForce 											=  MaxAccelerationForce = 0;

	}

	protected override void InitColliders() 
	{
		m_collider													= new Collider[1];
		// m_collider holds only the detection sphere. Later code casts it to SphereCollider.
		m_collider[0]												= (Collider)m_transform.Find("NormalGraphics/Projectile/DetectionCollider").GetComponent(typeof(Collider));
		m_detonationCollider										= (Collider)m_transform.Find("NormalGraphics/Projectile/DetonationCollider").GetComponent(typeof(Collider));		
		m_detonationCollider.enabled 								= false;
	}

	// Update is called once per frame
	private void Update()
	{
		// Updates the renderer only when it differs from ShowDetectionCollider.
		if( m_collider[0]  && m_collider[0].renderer.enabled != ShowDetectionCollider)
		{
			m_collider[0].renderer.enabled							= ShowDetectionCollider;
		}

		if(m_shot)
		{

		    // look at
			if(LookAtTarget != null && m_currentState == MineState.Stalking)
			{
				// A value of -1 means there is no lockable point, so the mine aims at the target's
				// position.
				if(LookTargetPoint != -1)
				{
					m_transform.LookAt(LookAtTarget.GetLockablePointTransformPosition(LookTargetPoint));
				}
				else
				{
					m_transform.LookAt(LookAtTarget.transform.position);
				}
			}	
		    
		    // update deploy scale
		    if(m_deployingTimer > 0)
		    {
		        // The fraction elapsed is 1 - timer/DeployTime. With DeployTime 0.1 and 0.05 left,
		        // t = 0.5, so the scale is 0.1 + 0.5 * 1.9 = 1.05.
		        m_lerpDeployScale = Mathf.Lerp(STARTING_SCALE, DEPLOYED_SCALE, 1f - m_deployingTimer / DeployTime);
		        m_normalGraphicsHolder.localScale = new Vector3(m_lerpDeployScale, m_lerpDeployScale, m_lerpDeployScale);
		        m_deployingTimer -= Time.deltaTime;
		    }
		    else if(m_currentState == MineState.Deploying && m_deployingTimer <= 0)
		    {
		        // This is re-sent on later frames until the RPC sets the state to Deployed. The -1
		        // means no target.
		        photonView.RPC("SendDeployState", PhotonTargets.All, (int)MineState.Deployed, m_transform.position , -1);
		    }	
		}

		base.Update();
	}

	protected override void UpdateMovement()
	{
		// Before the mine is shot, no force is applied. While Deploying or Deployed, the forces
		// are zero, so the mine holds still.
		if(m_shot)
		{
			UpdateMoveForce();
		}
	}

	public void AddSisterMine(Mine _sister)
	{
		m_sisterList.Add( _sister );
	}

	protected void InitDeploying()
	{
		m_currentState 												= MineState.Deploying;
		// update detection collider
		for(int k=0; k<m_collider.Length; ++k)
		{
			// Detection stays off while deploying.
			m_collider[k].enabled 									= false;
			((SphereCollider)m_collider[k]).radius					= m_deployedDetectionRadius;
		}
		
		// deactivate detonation collider
		m_detonationCollider.enabled 								= false;
		
		// stop move
		CurrentSpeed = 
		AccelerationForce = MaxAccelerationForce = 0;
		
		// start timer
		m_deployingTimer											= DeployTime;
		m_normalGraphicsHolder.localScale 							= new Vector3(STARTING_SCALE, STARTING_SCALE, STARTING_SCALE);
	}

	protected void SetTarget(TargetableObject _to)
	{
	    LookAtTarget 												= _to;
	    LookTargetPoint 											= 0;
	}

	public override void CollisionEnter(Collider _collider)
	{	
	    // Only one peer decides transitions. The others just apply the broadcast state.
	    if(IsLocalPlayer && m_serverShot ) {
	        // deploying => deployed
			if( m_currentState == MineState.Deployed ) {
				// In Deployed, a collision does not detonate anything. It only broadcasts Stalking
				// with the ID of an eligible target.
				TargetableObject t_to 								= _collider.RetreiveTargetObjFromCollider();
	            if(t_to && OwnerWeapon && OwnerWeapon.ElligibleTeamHit(t_to)){
	                photonView.RPC("SendDeployState", PhotonTargets.All, (int)MineState.Stalking, m_transform.position , t_to.TargetID);
	            }
			} else if( m_currentState == MineState.Stalking ){
				// While Stalking, the base projectile handles the hit. The mine then stops and
				// hides its particles.
				base.CollisionEnter(_collider);
				CurrentSpeed = 
				AccelerationForce = MaxAccelerationForce = 0;
				m_particleGraphicHolder.gameObject.SetActive( false );
				m_particleGraphicHolder.gameObject.SetActive(false);
			}
		}
	}


	[RPC]
	protected void SendDeployState(int _deployState, Vector3 _position, int _targetID)
    {
		//State.Deployed
		if(_deployState == (int)MineState.Deployed)
		{
		
			// Update detection collider
			for(int k=0; k<m_collider.Length; ++k)
			{
				m_collider[k].enabled 							= true;
		        m_collider[k].renderer.material.color           = new Color(0.8f, 0.2f, 0.0f, 0.039f);
		        // A sphere with radius 0.5 and local scale 50 has a diameter of 50 in its parent's
		        // space.
		        m_collider[k].transform.localScale              = new Vector3(m_deployedDetectionRadius, m_deployedDetectionRadius, m_deployedDetectionRadius);
				((SphereCollider)m_collider[k]).radius			= 0.5f;
			}
			
			// stop move
			CurrentSpeed = 
			AccelerationForce = MaxAccelerationForce = 0;
			
			// Activate detonation collider
			m_detonationCollider.enabled					= true;
			// Snapping to the sender's position aligns the mine on every peer.
			m_transform.localPosition						= _position;
		} 
		// deployed => stalking
		else if(_deployState == (int)MineState.Stalking){

			// Update detection collider
			for(int k=0; k<m_collider.Length; ++k)
			{
				m_collider[k].enabled 							= false;
		        m_collider[k].renderer.material.color           = new Color(0.8f, 0.0f, 0.0f, 0.1f);
		        m_collider[k].transform.localScale              = Vector3.one;
				((SphereCollider)m_collider[k]).radius			= 0.5f;
			}
			
			// activate particle graphics
			m_particleGraphicHolder.gameObject.SetActive( true );

			UpdateLifeSpan 											= true;

			// start move
			AccelerationForce = MaxAccelerationForce		= StalkingSpeed;

			// set target
			if(_targetID != -1)
			{
				// Each peer resolves the ID locally. SetTarget then aims at lockable point 0.
				LookAtTarget 										= ConnectedShipList.GetTargetableObjectFromID(_targetID);
				SetTarget(											LookAtTarget);
			}

		}
		// The state is assigned for any value, including values that match neither branch.
		m_currentState = (MineState)_deployState;
    }

	[RPC]
	public override void SendProjectileShot(int _target, int _lockPosition, Vector3 _position, Vector3 _velocity)
	{
		// Deployment setup runs before the base shot handling. The lifespan stays frozen until
		// Stalking.
		InitDeploying();
		UpdateLifeSpan												= false;
		m_particleGraphicHolder.gameObject.SetActive( false );
		base.SendProjectileShot(_target, _lockPosition, _position, _velocity);
	}
}
