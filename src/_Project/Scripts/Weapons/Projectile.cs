/*
 * Implements a pooled, networked projectile. The owning client fires it, works out its launch
 * velocity and sends the shot through the launcher's PhotonView, and every client turns it on in
 * SendProjectileShot. While it flies, the owner's client counts down its lifespan and checks
 * collisions. A hit, an expired lifespan or a destroyed lock-on target calls DestroyProjectile,
 * which sends out the impact position. SendProjectileDestroyed then hides the graphics, places the
 * projectile, reports the hit and starts an explosion wait, after which Update returns the
 * projectile to the launcher's available list.
 */
using UnityEngine;

public class Projectile : MovableObject
{
	public float MAX_LIFESPAN;
	
	public ProjectileLauncher OwnerWeapon = null;
	
	/// <summary>
	/// Local countdown. While UpdateLifeSpan is set, Update copies it into m_serverCurrentLifeSpan,
	/// and that copy decides when the projectile expires.
	/// </summary>
	protected float m_lifespan;
	protected float m_serverCurrentLifeSpan;
	
	public TargetableObject LookAtTarget;
	public int LookTargetPoint = -1;
	
	public string Name;
	public int ID;
	public int ListID;
	
	/// <summary>
	/// m_shot is set as soon as the projectile is fired locally, while m_serverShot is set only
	/// when the shot message arrives; both are cleared by the destroy message and at the end of the
	/// explosion wait.
	/// </summary>
	protected bool m_shot;
	protected bool m_serverShot;
	
	public float AccelerationForce = 150000f;
	public float MaxAccelerationForce = 150000f;
	/// <summary>
	/// Runs from 0 to 1 after each shot. With AccelerationSpeed 2 it reaches 1 after 0.5 s, and
	/// speed then stays at MaxAccelerationForce.
	/// </summary>
	private float m_accelerationLerp;
	public float AccelerationSpeed = 2;
	public float OwnerVelocityModifier = 60;
	public Vector3 OwnerVelocityAxes = new Vector3(1, 1, 1);
	protected WeaponEffect[] EffectList;
	protected GameObject m_projectile;

	public Vector3[] StartVelocityRandom = new Vector3[2];
	public float StartVelocityMultiplier;
	public bool StartRandomEdgeOnly;
	public bool StartLeftRight;
	bool m_startLeft;

	public bool UpdateLifeSpan;

	public bool UseGraphicFX;
	GraphicFX m_graphics;

	protected bool m_exploding;
	public float WAIT_FOR_EXPLOSION_TIME = 1f;
	protected float m_waitForExplosionTimer;

	protected bool m_hitRightTarget;

	protected Collider[] m_ownerColliders;
	protected Collider[] m_collider;

	#region MonoBehaviour
	protected void Awake() {
		base.Awake();

		InitColliders();

		if(UseGraphicFX)
			m_graphics = GetComponent<GraphicFX>();
	}
	
	protected virtual void InitColliders() {
		// Only the first collider found on the object or its children is kept.
		m_collider = new Collider[1];
		m_collider[0] = GetComponentInChildren<Collider>();
	}

	// Use this for initialization
	protected void Start () {
		CurrentSpeed = AccelerationForce;
		m_lifespan = MAX_LIFESPAN;
		m_serverCurrentLifeSpan = MAX_LIFESPAN;
		m_exploding = false;

        if (PhotonNetwork.isMasterClient)
        {
            InitOwnerCollider();
        }
        
		object[] instanceData = photonView.instantiationData;
		// Instantiation data is read by position: player id, launcher name, projectile id and
		// parent object name, matching the order of SetProjectiles' parameters.
		SetProjectiles((int)instanceData[0], (string)instanceData[1], (int)instanceData[2], (string)instanceData[3]);
        
        rigidbody.Sleep();
	}
    /// <summary>
    /// Gathers the colliders of the owning ship so that CollisionEnter can ignore them. It does
    /// nothing until OwnerWeapon is set.
    /// </summary>
    protected void InitOwnerCollider()
    {
        if (OwnerWeapon)
        {
            m_ownerColliders = OwnerWeapon.WeaponMount.Owner.GetComponentsInChildren<Collider>();
        }
    }
	// Update is called once per frame
	protected void Update () {
		if(OwnerWeapon && OwnerWeapon.WeaponMount && OwnerWeapon.WeaponMount.IsLocalPlayer) {
			// Only the owner's client ages the projectile, and only after the shot message has
			// arrived and before an explosion has started.
			if(UpdateLifeSpan && m_serverShot && m_serverCurrentLifeSpan > 0 && !m_exploding) {
				m_lifespan -= Time.deltaTime;
			}
			else if(!m_exploding && m_serverShot &&
                ((UpdateLifeSpan && m_serverCurrentLifeSpan <= 0) || (LookAtTarget && LookAtTarget.IsTargetDestroyed))) {
				DestroyProjectile(-1);
			}

			if(UpdateLifeSpan && m_serverCurrentLifeSpan != m_lifespan) {
				SendLifeSpan(m_lifespan);
			}
		}

        // On clients that are not the master, the owner may not exist yet when Start runs, so the
        // owner's colliders are gathered here once it appears.
        if (PhotonNetwork.isNonMasterClientInRoom && OwnerWeapon && OwnerWeapon.WeaponMount.Owner && m_ownerColliders == null)
        {
            InitOwnerCollider();
        }

		if(m_exploding) {
			m_projectile.SetActive(false);
			m_waitForExplosionTimer += Time.deltaTime;
			// With the default WAIT_FOR_EXPLOSION_TIME of 1, the projectile goes back into the
			// pool about one second after the destroy message.
			if(m_waitForExplosionTimer >= WAIT_FOR_EXPLOSION_TIME) {
				m_waitForExplosionTimer = 0;
				m_exploding = false;
				m_serverShot = m_shot = false;
				
				OwnerWeapon.SetProjectileToAvailableList(this);
			}
		}

		// Example: AccelerationForce 100, MaxAccelerationForce 200, AccelerationSpeed 2. After
		// 0.25 s the lerp is 0.5 and the speed is 150.
		if(m_accelerationLerp < 1) {
			m_accelerationLerp += Time.deltaTime * AccelerationSpeed;
			CurrentSpeed = Mathf.Lerp(AccelerationForce, MaxAccelerationForce, m_accelerationLerp);
		}
		else if (CurrentSpeed != MaxAccelerationForce) {
			CurrentSpeed = MaxAccelerationForce;
		}
		
		UpdateMovement ();
	}
	
	protected virtual void UpdateMovement() {
		if(m_shot) {
		}
	}

	protected void MovableObjectMouvement() {
		base.Update();
	}
	
	/// <summary>
	/// Tells the server the projectile has destoyed, and wich target.
	/// It'll then be destroyed locally.
	/// </summary>
	/// <param name='_targetID'>
	/// Destroyed object's TargetID. Defaults to -1 if there's no object connected
	/// </param>
	public virtual void DestroyProjectile(int _targetID) {
		rigidbody.velocity = Vector3.zero;

		m_sendTransformInfo = false;
		
		if(m_hitRightTarget && LookAtTarget == null) {
			Debug.LogWarning("LookAtTarget is null and should not be... Weapon "+OwnerWeapon);
		}
		
		// Retrieve local/global position depending if we hit the target or not
		Vector3 localPosition = m_hitRightTarget && LookAtTarget ? LookAtTarget.transform.InverseTransformPoint(m_transform.position) : m_transform.position;
		Vector3 globalPosition = m_hitRightTarget && LookAtTarget ? m_transform.position - LookAtTarget.transform.position : m_transform.position;
		
		// PhotonTargets.All includes the sender, so this client also runs SendProjectileDestroyed.
		OwnerWeapon.photonView.RPC("SendProjectileDestroyed", PhotonTargets.All, ID, m_hitRightTarget, globalPosition, localPosition, _targetID);
	}

	public virtual void FireProjectile(bool _aimingHead, TargetableObject _lookAtTarget, 
			int _lookTargetPoint, Vector3 _position, Vector3 _forward, bool _left) {
		LookAtTarget = _lookAtTarget;
		LookTargetPoint = _lookTargetPoint;
		m_startLeft = _left;

		FireProjectile(_position, _forward);
	}

	public virtual void FireProjectile(Vector3 _position, Vector3 _forward, bool _left) {
		m_startLeft = _left;
		FireProjectile(_position, _forward);
	}

	public virtual void FireProjectile(Vector3 _position, Vector3 _forward) {
		m_transform.position = _position;
		m_shot = true;
		ResetSendTimer();
		m_sendTransformInfo = true;
		rigidbody.AddForce(m_transform.forward * 10);

		// Simulate forces
		Vector3 toProject = new Vector3(0, 0, 0);
		Vector3 startVelocity;
		
		// Either a random value per axis between the two StartVelocityRandom entries, optionally
		// normalized to unit length, or entry 0 for a left launch and entry 1 for a right one.
		if(!StartLeftRight) {
			startVelocity = new Vector3(Random.Range(StartVelocityRandom[0].x, StartVelocityRandom[1].x), 
			                            Random.Range(StartVelocityRandom[0].y, StartVelocityRandom[1].y), 
			                            Random.Range(StartVelocityRandom[0].z, StartVelocityRandom[1].z));
			
			if(StartRandomEdgeOnly)
				startVelocity.Normalize();
		}
		else
			startVelocity = StartVelocityRandom[m_startLeft ? 0 : 1];

		// The chosen start velocity is in the weapon's local space. For example, with (0, 1, 0)
		// and a StartVelocityMultiplier of 10, the projectile gets 10 units per second along the
		// weapon's up axis, added to the owner ship's velocity.
		startVelocity = OwnerWeapon.transform.TransformDirection(startVelocity);
		
		toProject += startVelocity * StartVelocityMultiplier;

		rigidbody.velocity = OwnerWeapon.WeaponMount.Owner.rigidbody.velocity + toProject;
		
		// Send to server
		OwnerWeapon.photonView.RPC("SendProjectileShot", PhotonTargets.All, ID, LookAtTarget != null ? LookAtTarget.TargetID : -1, 
		                           LookTargetPoint, m_transform.position, rigidbody.velocity);

		m_hitRightTarget = false;
	}
	#endregion
	
	protected override void PredictMovement() {
	}
	
	#region Proj Handling methods
	public virtual void SetOwnerWeapon(ProjectileLauncher _ownerWeapon) {
		OwnerWeapon = _ownerWeapon;
		m_transform.ResetLocal();

		// UpdateLifeSpan is only ever turned on here, so a projectile reused by a remote owner
		// keeps whatever value it had before.
		if(_ownerWeapon.WeaponMount.IsLocalPlayer)
			UpdateLifeSpan = true;
	}
	
	protected void SendLifeSpan(float _lifeSpan) {
		m_serverCurrentLifeSpan = _lifeSpan;
	}
	#endregion
	
	#region RPC
	public virtual void SendProjectileShot(int _target, int _lockPosition, Vector3 _position, Vector3 _velocity) {
		m_exploding = false;
		transform.position = _position;
		m_accelerationLerp = 0;
		m_projectile.SetActive(true);
		
		// Sets the heading: toward the target's lockable point if one is given, otherwise toward
		// the target's position, otherwise toward the owner's straight-ahead target position.
		if(_target != -1) {
			LookAtTarget = ConnectedShipList.GetTargetableObjectFromID(_target);
			LookTargetPoint = _lockPosition;
			if(LookTargetPoint != -1) {
				m_transform.LookAt(LookAtTarget.GetLockablePointTransformPosition(LookTargetPoint));
			}	
			else {
				m_transform.LookAt(LookAtTarget.transform.position);
			}
		}
		else {
			m_transform.LookAt(OwnerWeapon.WeaponMount.WLS.TargetStraightPosition);
		}

		m_serverShot = m_shot = true;
		rigidbody.velocity = _velocity;
		
		if(UseGraphicFX) {
			m_graphics.SetActive(true);
		}

	}
	
	public virtual void SendProjectileDestroyed(bool _hitTarget, Vector3 _position, Vector3 _localPosition, int _targetID) {
		m_projectile.SetActive(false);
		m_lifespan = MAX_LIFESPAN;
		m_serverShot = m_shot = false;

		// Reconstructs the vector position
		if(_hitTarget && LookAtTarget != null) {
			m_transform.position = m_wantedPosition = LookAtTarget.transform.position + _position;
		}
		else if(!_hitTarget) {
			m_transform.position = m_wantedPosition = _position;
		}
		
		LookAtTarget = null;
		
		// The guard starts the explosion wait only once, even if a second destroy message arrives.
		if(!m_exploding) {
			m_exploding = true;
			if(UseGraphicFX) {
				m_graphics.SetActive(false);
			}
		}

		rigidbody.Sleep();

		// Retrieve target to send
		TargetableObject targetedObject = null;
		
		if(_targetID != -1) {
			targetedObject = ConnectedShipList.GetTargetableObjectFromID(_targetID);
		}

		// A target that is not eligible for the owner's team is reported as a hit with no target.
		if(OwnerWeapon && OwnerWeapon.ElligibleTeamHit(targetedObject))
			OwnerWeapon.UpdateHit(targetedObject, m_transform.position, m_transform.forward);
		else
			((FiringSystem)OwnerWeapon).UpdateHit(null, m_transform.position, m_transform.forward);
		OwnerWeapon.ProjectileDestroyed(this);
	}
	
	public virtual void SetProjectiles(int _playerID, string _launcherName, int _projectileId, string _parent) {
		// Assumes the prefab has a child at NormalGraphics/Projectile; that child is what gets
		// hidden and shown.
		m_projectile = m_transform.Find("NormalGraphics/Projectile").gameObject;
		name = _launcherName + " " + Name + " #" + _projectileId;
		
		// Projectiles are grouped under a scene object with the given name, which is created by
		// the first projectile that needs it.
		GameObject parent = GameObject.Find(_parent);
		if(!parent)
			parent = new GameObject(_parent);

		m_transform.parent = parent.transform;
		
		m_projectile.SetActive(false); // Will be triggered on the server with TransformEvents
		m_ownerHasBeenInitialized = true;
	}
	#endregion

    #region Collision
    // Notify parent of collision
    public virtual void CollisionEnter(Collider _collider)
    {
		// Only the owner's client decides on hits, and only once the shot message has arrived. The
		// loop needs m_ownerColliders to have been filled by InitOwnerCollider.
		if(IsLocalPlayer && m_serverShot) {
			var foreignCollider = true;
	        for (int i = 0; i < m_ownerColliders.Length; i++)
	        {
	            if (_collider == m_ownerColliders[i])
	            {
	                foreignCollider = false;
	                i = m_ownerColliders.Length; // break!
	            }
	        }

        	if(foreignCollider) {
	            TargetableObject hitObject = null;
	            hitObject = _collider.RetreiveTargetObjFromCollider();

				if(hitObject && LookAtTarget && hitObject.TargetID == LookAtTarget.TargetID) {
					m_hitRightTarget = true;
				}
				
				// Move to precise position to avoid sending change of position
				var rayOrigin = m_transform.position - m_transform.forward * 10;
				var rayPoint = m_transform.position - rayOrigin;
				var ray = new Ray(rayOrigin, rayPoint);
				
				Debug.DrawRay(rayOrigin, rayPoint, Color.magenta, 5f);
				
				RaycastHit hit;
				
		        if (_collider.Raycast(ray, out hit, rayPoint.magnitude+0.5f))
		        {
					Debug.DrawRay(hit.point, hit.normal, Color.cyan, 20f);
					m_transform.position = hit.point;			
				}
				
				DestroyProjectile(hitObject ? hitObject.TargetID : -1);
			}
		}
    }
	#endregion

	#region Properties
	public override bool IsLocalPlayer {
		get {
			// A projectile with no owner weapon is never treated as local.
			return OwnerWeapon ? OwnerWeapon.IsLocalPlayer : false;
		}
	}
	
	public bool IsServerShot {
		get {
			return m_serverShot;
		}
	}
	
	public bool IsShot {
		get {
			return m_shot;
		}
	}
	
	public bool IsExploding {
		get {
			return m_exploding;
		}
	}
	
	public GameObject PhysProjectyle {
		get {
			return m_projectile;
		}
	}
	
	bool IsActive {
		get {
			return !UpdateLifeSpan || UpdateLifeSpan && m_serverCurrentLifeSpan > 0;
		}
	}
	#endregion
}
