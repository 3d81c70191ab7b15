/*
 * Turns a launched projectile into a decoy copy of the ship that fired it. Once SetProjectiles has
 * run, Update clones the owner's visuals and colliders, reads the launcher settings, copies ship
 * stats, registers a targetable object and builds an automatic turret from the owner's primary
 * weapon. SendProjectileShot then switches colliders, turret and map marker on, and
 * SendProjectileDestroyed switches them off again. While the cloned visuals are active, each frame
 * keeps targetability and the turret in step with them, restores thruster trails and runs the
 * destruction and kamikaze checks. The master client allocates the turret view ID and target ID
 * and sends them out through SetWeaponViewID, and other clients clone only after that ID has
 * arrived.
 */
using UnityEngine;

public class Decoy : Projectile
{
	public enum DecoyTypes {
		MIRROR,
		FORWARD,
		TRACKER,
		MULTI,
		TRICKSTER,
		SCOUT,
		LAST
	}

	/// <summary>
	/// Filled from the launcher in InitLauncher. Only MIRROR and FORWARD get their own setup, in
	/// SendProjectileShot.
	/// </summary>
	private DecoyTypes m_decoyType;
	private int			m_projectileId;
	private int 		m_playerID;
	/// <summary>
	/// Set by SetProjectiles. Update does no cloning until this is true.
	/// </summary>
	private bool		m_decoySet;
	private bool 		m_explosive;
	private bool 		m_kamikaze;
	private bool		m_realDamage;
	private bool 		m_remoteDetonation;
	private bool 		m_ignoreDamage;
	public 	float 		KamikazeSpeed;
	/// <summary>
	/// Copied from the target's HasBeenHit flag each frame while kamikaze is on.
	/// </summary>
	private bool 		m_kamikazeTriggered;
	/// <summary>
	/// Set true only in SendActivateKamikazeState, and reset on each shot. Until it is set,
	/// UpdateBehaviour resends the launcher RPC on every frame in which the decoy is hit.
	/// </summary>
	private bool 		m_kamikazeWasTriggered;

	/// <summary>
	/// On the master this comes from InitTargetableObject, and elsewhere from SetWeaponViewID.
	/// InitWeapon assigns it to the turret's PhotonView.
	/// </summary>
	private PhotonViewID m_weaponViewID;

	private SphereCollider				m_sphereCollider;
	private SphereCollider				m_explosiveDetectionCollider;


	/// <summary>
	/// Set from the owner ship's transform when a MIRROR decoy is shot.
	/// </summary>
	private Vector3 m_mirrorUpRef;
	private Vector3 m_mirrorRightRef;
	private Vector3 m_mirrorFowardRef;
	private Vector3 m_mirrorPointRef;

	private DecoyTargetableObject 		m_targetObj;
	private TurretMount 				m_autoWeapon;
	private Ship 						m_OwnerShip;
	private StatsModifier				m_decoyStats;
	private ThrusterFX[]				m_thrustersFX;

	private Transform 					m_collidersHolder;

	/// <summary>
	/// Counts down only while the visuals are active. At zero or below, thruster trails are
	/// switched back on every frame.
	/// </summary>
	private float						m_reactivateThrusterFXTimer = 0.1f;

	private PlayerSystem m_offlinePlayerSystem;

	private void Awake()
	{
		base.Awake();
		m_offlinePlayerSystem = GameObject.Find("NetworkEntity").GetComponent<PlayerSystem>();
		m_targetObj = m_transform.GetComponent<DecoyTargetableObject>();
		m_decoyStats = GetComponent<StatsModifier>();
	}
	
	/// <summary>
	/// One slot each for the body collider and the two weapon colliders, which SetColliders fills
	/// in that order.
	/// </summary>
	protected override void InitColliders() 
	{
		m_collider = new Collider[3];
	}

	/// <summary>
	/// The order of steps matters. InitLauncher must run before SetColliders, which reads
	/// m_explosive. m_OwnerShip must be set before InitTargetableObject and InitWeapon.
	/// InitTargetableObject must come first of those two, since on the master it produces the
	/// TargetID and view ID that the turret uses.
	/// </summary>
	private void CloneOriginalShip()
	{
		//////////////////////////////////////////////////
		// VISUALS
		Transform t_visuals							= (Transform)(Instantiate(OwnerWeapon.WeaponMount.Owner.transform.Find("Visuals"), m_transform.position, m_transform.rotation));
		m_projectile								= t_visuals.gameObject;
		m_projectile.transform.parent 				= m_transform;
		m_projectile.transform.ResetLocal(true);

		RetrieveThrusters();

		//////////////////////////////////////////////////
		// INIT STUFF
		InitLauncher();
		SetColliders();
		m_OwnerShip					= OwnerWeapon.WeaponMount.Owner.GetComponent<Ship>();
		m_decoyStats.CopyStats(		m_OwnerShip.ShipStats);
		InitTargetableObject();
		InitWeapon();
		// Kept hidden here. Update ties both targetability and the turret's active state to
		// whether this object is active.
		m_projectile.SetActive(false);
		m_ownerHasBeenInitialized = true;

	}


	/// <summary>
	/// Copies the owner's "Colliders" child and makes the three named colliders triggers. If any
	/// named child is missing, GetComponent is called on null and throws. The copy stays inactive
	/// until SendProjectileShot.
	/// </summary>
	private void SetColliders()
	{
		m_collidersHolder 			= (Transform)(Instantiate(OwnerWeapon.WeaponMount.Owner.transform.Find("Colliders"), 
		                                         			 m_transform.position, m_transform.rotation));
		m_collidersHolder.parent	= m_transform;
		
		m_collider[0]									= m_collidersHolder.Find("BCollider").GetComponent<Collider>();
		m_collider[1]									= m_collidersHolder.Find("WCollider1").GetComponent<Collider>();
		m_collider[2]									= m_collidersHolder.Find("WCollider2").GetComponent<Collider>();
		
		for (int i=0; i<m_collider.Length; ++i)
		{
			m_collider[i].isTrigger						= true;
		}
		m_collidersHolder.gameObject.SetActive(false);


		Transform t_holderSM						= m_transform.Find("NormalGraphics/Colliders");
		// Adds a disabled detonation trigger with radius 2 on layer 11 under
		// NormalGraphics/Colliders. It is enabled on each shot.
		GameObject t_goDLChild						= new GameObject("DetonationCollider");
		t_goDLChild.transform.parent				= t_holderSM;
		t_goDLChild.layer							= 11;
		m_sphereCollider							= (SphereCollider)t_goDLChild.gameObject.AddComponent("SphereCollider");
		m_sphereCollider.gameObject.AddComponent<ProjectileCollision>();
		m_sphereCollider.radius						= 2f;
		m_sphereCollider.isTrigger 					= true;
		m_sphereCollider.enabled					= false;

		// Only explosive decoys get the wider detection trigger with radius 20. Its collision
		// handler is limited to small targets and ignores collisions dynamically.
		if( m_explosive){
			GameObject t_goECChild					= new GameObject("ExplosiveDetection");
			t_goECChild.transform.parent			= t_holderSM;
			t_goECChild.layer						= 11;
			var projectileCollision					= t_goECChild.AddComponent<ProjectileCollision>();
			projectileCollision.DynamicIgnoreCollision = true;
			projectileCollision.SmallTargetOnly		= true;							
			m_explosiveDetectionCollider			= (SphereCollider)t_goECChild.AddComponent("SphereCollider");
			m_explosiveDetectionCollider.radius		= 20f;
			m_explosiveDetectionCollider.isTrigger 	= true;
			m_explosiveDetectionCollider.enabled	= false;
		}
	}

	private void InitLauncher()
	{
		// The cast throws if the owner weapon is not a DecoyLauncher.
		DecoyLauncher t_launcher 	= (DecoyLauncher)OwnerWeapon;
		m_decoyType 				= t_launcher.DecoyType;
		m_explosive 				= t_launcher.Explosive;
		m_realDamage				= t_launcher.RealDamage;
		m_remoteDetonation 			= t_launcher.RemoteDetonation;
		m_kamikaze					= t_launcher.Kamikaze;	
		m_ignoreDamage				= t_launcher.IgnoreDamage;
		MAX_LIFESPAN				= t_launcher.LifeTime;

		m_targetObj.Kamikaze = m_kamikaze;
		// The launcher's Life becomes the decoy's maximum health, and Revive restores the decoy to
		// it on every shot.
		m_targetObj.MaxTargetHealth = t_launcher.Life;
	}

	private void InitTargetableObject()
	{		
		m_targetObj.Name = m_OwnerShip.TargetObj.Name;
		// Starts at 100. SendProjectileShot overwrites this by reviving the decoy to
		// MaxTargetHealth.
		m_targetObj.TargetHealth = 100f;
		m_targetObj.SummonerHealth = m_OwnerShip.TargetObj.TargetHealth;
		m_targetObj.SummonerMaxHealth = m_OwnerShip.TargetObj.MaxTargetHealth;

		// With IgnoreDamage the multiplier is 0, otherwise it is 1.
		m_targetObj.DamageMultiplier = m_ignoreDamage ? 0 : 1;

		if(PhotonNetwork.isMasterClient)
		{
			m_targetObj.ServerTeam 				= m_OwnerShip.TargetObj.ServerTeam;
			// Only the master registers the decoy and allocates IDs. The TargetID, team and view
			// ID are then sent to the other clients, which register the decoy in SetWeaponViewID.
			m_targetObj.TargetID	 			= ConnectedShipList.AddMisc(m_targetObj);

			m_weaponViewID						= PhotonNetwork.AllocateViewID();
			photonView.RPC("SetWeaponViewID", PhotonTargets.Others, m_weaponViewID, m_targetObj.TargetID, m_targetObj.ServerTeam);
		}
	}

	private void InitWeapon()
	{
		// If the owner has no primary weapon, no turret is built, m_autoWeapon stays null, and
		// later code checks for that.
		ShipMount t_weapon												= m_OwnerShip.PrimaryWeapon;

		if(t_weapon)
		{
			// Loads the weapon prefab from Resources using the primary weapon's ShopID.
			Transform t_tWeapon											= (Transform)(Resources.Load("_Parts/_Weapons/" + t_weapon.ShopID, typeof(Transform)));
			FiringSystem t_fsWeapon										= ((Transform)Instantiate(t_tWeapon)).GetComponent<FiringSystem>();
	
			t_fsWeapon.transform.parent									= m_transform;
			t_fsWeapon.transform.name									= "Weapon";
			t_fsWeapon.transform.ResetLocal(true);

			// Unity delays Destroy until the end of the frame, so the next line can still reach
			// WeaponMount.WLS.
			Destroy(t_fsWeapon.WeaponMount);
			Destroy(t_fsWeapon.WeaponMount.WLS);

			if(!m_realDamage)
			{
				t_fsWeapon.GetComponent<DamageType>().Reset();
			}


			// A fresh TurretMount and FrontWLS replace the destroyed mount and WLS, so the weapon
			// aims and fires by itself.
			t_fsWeapon.WeaponMount			 							= m_autoWeapon = t_fsWeapon.gameObject.AddComponent<TurretMount>();
			m_autoWeapon.MergeOwnerStats 								= false;
			m_autoWeapon.WLS 											= t_fsWeapon.gameObject.AddComponent<FrontWLS>();
			
			// "Visuals(Clone)" is the name Instantiate gave the visuals copied in
			// CloneOriginalShip. Only two aimers are set, so the weapon's aimer array needs at
			// least two entries.
			t_fsWeapon.WeaponAimers[0] 									= (SmoothAimer)m_transform.Find("Visuals(Clone)/BodyWeapon1/Graphics1").gameObject.AddComponent("SmoothAimer");
			t_fsWeapon.WeaponAimers[1] 									= (SmoothAimer)m_transform.Find("Visuals(Clone)/BodyWeapon2/Graphics2").gameObject.AddComponent("SmoothAimer");
			for(int k=0; k<t_fsWeapon.WeaponAimers.Length;++k)
			{
				t_fsWeapon.WeaponAimers[k].Speed						= 3f;
			}

			// Real-damage decoys deal 0.1 of the damage modifier. Others deal 0, on top of the
			// reset DamageType.
			m_decoyStats.DamageModifier 								= m_realDamage ? 0.1f : 0f;
			m_decoyStats.TargetingWidth 								= 1f;

			m_autoWeapon.Name											= t_weapon.Name;
			m_autoWeapon.MountedFS 										= t_fsWeapon;
			m_autoWeapon.onTargetAquired								= true;
			m_autoWeapon.TurretTargetObj 								= m_targetObj;
			m_autoWeapon.Owner											= m_transform;
			m_autoWeapon.OwnerStats										= m_decoyStats;
			m_autoWeapon.CurrentMark 									= t_weapon.CurrentMark;

			m_autoWeapon.Controller 									= (ShipMount)OwnerWeapon.WeaponMount;

			m_autoWeapon.WLS.WeaponMount 								= m_autoWeapon;
			m_autoWeapon.WLS.OwnerTargetID 								= m_targetObj.TargetID;
			// The turret takes its targeting lists from the owner's weapon.
			m_autoWeapon.WLS.Enemies									= t_weapon.WLS.Enemies;
			m_autoWeapon.WLS.Allies										= t_weapon.WLS.Allies;
			m_autoWeapon.WLS.Ships										= t_weapon.WLS.Ships;
			m_autoWeapon.WLS.Parts 										= t_weapon.WLS.Parts;
			m_autoWeapon.WLS.Miscs 										= t_weapon.WLS.Miscs;
			m_autoWeapon.WLS.Passthrough 								= t_weapon.WLS.Passthrough;
			m_autoWeapon.GetComponent<PhotonView>().viewID 				= m_weaponViewID;


			// The part must be initialised before the WLS and firing system sync their stats
			// against m_decoyStats.
			m_autoWeapon.InitPart(											m_transform,  m_decoyStats);
			
			Stats t_fsYinStatsRef										= m_autoWeapon.gameObject.GetComponent<Stats>();
			t_fsYinStatsRef.YinStats									= t_weapon.PartStats.YinStats;

			m_autoWeapon.WLS.SyncStats();
			m_autoWeapon.MountedFS.SyncStats(							m_decoyStats);
			m_autoWeapon.MountedFS.RemoveAmmoManagers();




			m_autoWeapon.gameObject.SetActive(							true);
			m_projectile.SetActive(										false);

			m_ownerHasBeenInitialized 									= true;
		}
	}

	private void RetrieveThrusters()
	{	

		// An entry stays null if a matching transform has no ThrusterFX component.
		Transform[] t_ThrusterFXCollection 	= m_projectile.transform.FindAllInAllChildren("ThrusterFX");

		m_thrustersFX						= new ThrusterFX[t_ThrusterFXCollection.Length];
		for(int k=0; k<t_ThrusterFXCollection.Length; ++k)
		{				
			m_thrustersFX[k]				= t_ThrusterFXCollection[k].GetComponent<ThrusterFX>();
		}
	}

	protected void Update()
	{
		base.Update();

		// Cloning waits until the spawn RPC has run and the owner's "Visuals" exist. Non-master
		// clients also wait for the view ID. CloneOriginalShip sets m_ownerHasBeenInitialized, so
		// the cloning happens once.
		if(m_decoySet && !m_ownerHasBeenInitialized)
		{
			if(OwnerWeapon)
				if(OwnerWeapon.WeaponMount)
					if(OwnerWeapon.WeaponMount.Owner)
						if(OwnerWeapon.WeaponMount.Owner.transform.Find("Visuals"))
						{
							if(PhotonNetwork.isMasterClient || (PhotonNetwork.isNonMasterClientInRoom && m_weaponViewID != null))
							{
								CloneOriginalShip();
							}
			}
		}

		// The value is written only when it differs, so an inactive decoy becomes untargetable.
		if(m_targetObj && m_targetObj.HasBeenInitialized
		   && m_targetObj.UnTargetable != !m_projectile.activeInHierarchy)
		{
			m_targetObj.UnTargetable						= !m_projectile.activeInHierarchy;
		}
			
			
		// The turret waits for its firing system to finish initialising, then mirrors the visuals'
		// active state.
		if(m_autoWeapon && m_autoWeapon.MountedFS.InitStepDone 
		   && m_autoWeapon.gameObject.activeInHierarchy != m_projectile.activeInHierarchy)
		{				
			m_autoWeapon.gameObject.SetActive(					m_projectile.activeInHierarchy);
		}

		if(!!m_projectile && m_projectile.activeInHierarchy)
		{
			// For example, the trails are zeroed at the shot and the timer starts at 0.1. After
			// about 0.1 s of active frames, the trails are switched back on every frame.
			if(m_reactivateThrusterFXTimer > 0)
				m_reactivateThrusterFXTimer						-= Time.deltaTime;

			if(m_reactivateThrusterFXTimer <= 0)
				SetThrustersFXZero(								false);

			UpdateAI();
			UpdateBehaviour();
		}
	}

	/// <summary>
	/// DestroyProjectile(-1) is called when the decoy's target is destroyed, or when remote
	/// detonation is on and the owning player presses the species ability.
	/// </summary>
	private void UpdateAI()
	{
		// Destruction due to target being destroyed
		if(m_targetObj.IsTargetDestroyed)
		{
			DestroyProjectile(-1);
		}

		// Destruction due to remote detonation
		if(m_remoteDetonation && IsLocalPlayer )
		{
			if(ControlsInput.ActiveSpeciesAbility() )
				DestroyProjectile(-1);
		}


	}

	private void UpdateBehaviour()
	{
		// Kamikaze
		if(m_kamikaze)
		{
			m_kamikazeTriggered 			= m_targetObj.HasBeenHit;
			if(m_kamikazeTriggered)
			{
				if(!m_kamikazeWasTriggered)
				{
					// The launcher is asked to broadcast the kamikaze state with the decoy's ID
					// and the ID of whoever dealt the hit.
					OwnerWeapon.photonView.RPC("SendActivateKamikazeState", PhotonTargets.All, ID,  m_targetObj.DealerTargetID);
				}
				else if(LookAtTarget)
				{
					// Once kamikaze is active, the decoy turns each frame to face the target that
					// hit it.
					m_transform.LookAt(LookAtTarget.transform.position);
				}

			}
		}
	}
	
	
	protected override void UpdateMovement()
	{
		// The decoy moves only after FireProjectile has marked it shot.
		if(m_shot)
		{
			MovableObjectMouvement();
		}
	}

	[RPC]
	protected void SetWeaponViewID(PhotonViewID _viewID, int _targetID, int _teamID)
	{
		m_weaponViewID									= _viewID;
		m_targetObj.TargetID 							= _targetID;
		m_targetObj.ServerTeam					 		= _teamID;
		ConnectedShipList.AddTargetableObject(m_targetObj, false, false);
	}
	
	
	[RPC]
	public override void SetProjectiles(int _playerID, string _launcherName,
	        int _projectileId,  string _parent)
	{                
	    name = _launcherName + " " + Name + " #" + _projectileId.ToString();
	    GameObject p_obj = GameObject.Find(_parent);
	    if(!p_obj){
	            p_obj = new GameObject(_parent);
	    }
	    m_transform.parent = p_obj.transform;	
	    m_projectileId = _projectileId;
		m_playerID = _playerID;
		m_decoySet = true;

	}


	[RPC]
	public override void SendProjectileShot(int _target, int _lockPosition, Vector3 _position, Vector3 _velocity) 
	{

		m_kamikazeWasTriggered					= m_kamikazeTriggered = false;
		m_targetObj.ResetKamikaze();
		m_lifespan										= m_serverCurrentLifeSpan = MAX_LIFESPAN;
		m_targetObj.Name	 							= m_OwnerShip.TargetObj.Name;
		m_targetObj.Revive(					m_targetObj.MaxTargetHealth);

		m_collidersHolder.gameObject.SetActive(			true);	
		if(m_autoWeapon)
			m_autoWeapon.ActivateWeapon(true);
		m_sphereCollider.enabled = true;
		
		if(m_explosiveDetectionCollider)
			m_explosiveDetectionCollider.enabled 		= true;

		base.SendProjectileShot(_target, _lockPosition, _position, _velocity);


		m_targetObj.SummonerHealth = m_OwnerShip.TargetObj.TargetHealth;
		m_targetObj.SummonerMaxHealth = m_OwnerShip.TargetObj.MaxTargetHealth;

		// Makes every decoy collider ignore each of the owner's colliders, so the decoy does not
		// trigger on the ship that fired it.
		for(int j=0; j<m_ownerColliders.Length;j++)
		{
			for(int k=0; k<m_collider.Length;k++)
			{
				Physics.IgnoreCollision(m_collider[k], m_ownerColliders[j]);
			}
			Physics.IgnoreCollision(m_sphereCollider, m_ownerColliders[j]);
		}

		SetThrustersFXZero(true);

		if(m_decoyType == DecoyTypes.MIRROR)
		{
			m_mirrorUpRef									= m_OwnerShip.transform.up;
			m_mirrorRightRef								= m_OwnerShip.transform.right;
			m_mirrorPointRef								= m_OwnerShip.transform.position;
			m_mirrorFowardRef								= m_OwnerShip.transform.forward;
		}
		else if(m_decoyType == DecoyTypes.FORWARD)
		{
			CurrentSpeed									= m_OwnerShip.CurrentSpeed;
			m_transform.rotation							= m_OwnerShip.transform.rotation;
		}

		Ship t_localShip									= ConnectedShipList.LocalPlayer.PlayerCurrentShip;
		// Clears the local player's weapon lock on the owner ship when that ship belongs to
		// another team.
		if(m_OwnerShip != t_localShip && m_OwnerShip.TargetObj.ServerTeam != t_localShip.TargetObj.ServerTeam)
		{
			t_localShip.ResetWeaponLock(					m_OwnerShip.TargetObj);
		}

		// The map marker is shown as an enemy when the decoy's team differs from the local
		// player's team, and as friendly otherwise.
		Global.Map.AddTarget(m_targetObj, m_targetObj.ServerTeam != Global.LocalPlayerSystem.TeamID ? MapCursor.CursorAllegiance.ENEMY : MapCursor.CursorAllegiance.FRIENDLY, MapCursor.CursorType.DECOY);
	}

	[RPC]
	public override void  SendProjectileDestroyed(bool _hitTarget, Vector3 _position, Vector3 _localPosition, int _targetID)
	{
		m_targetObj.UnTargetable = true;
		m_collidersHolder.gameObject.SetActive(false);
		if(m_autoWeapon)
			m_autoWeapon.ActivateWeapon(false);
		m_sphereCollider.enabled 		= false;

		if(m_explosiveDetectionCollider)
			m_explosiveDetectionCollider.enabled = false;

		if(m_autoWeapon)
			m_autoWeapon.MountedFS.StopShooting();
		base.SendProjectileDestroyed(_hitTarget, _position, _localPosition, _targetID);

		Global.Map.RemoveTarget(m_targetObj, m_targetObj.ServerTeam != Global.LocalPlayerSystem.TeamID ? MapCursor.CursorAllegiance.ENEMY : MapCursor.CursorAllegiance.FRIENDLY, MapCursor.CursorType.DECOY);
	}

	/// <summary>
	/// A target ID of -1 is ignored. Setting both flags stops UpdateBehaviour from resending the
	/// request and starts the steering toward the target.
	/// </summary>
	public void SendActivateKamikazeState(int _lookAtTargetID)
	{
		if(_lookAtTargetID != -1)
		{
			// For example, with CurrentSpeed 30 and KamikazeSpeed 50, the speed, acceleration and
			// maximum acceleration all become 50. At speed 60 they are left unchanged.
			if(CurrentSpeed < KamikazeSpeed)
			{
				CurrentSpeed	 																= AccelerationForce = MaxAccelerationForce = KamikazeSpeed;
			}
			m_targetObj.HasBeenHit 															= true;
			LookAtTarget 																	= ConnectedShipList.GetTargetableObjectFromID(_lookAtTargetID);
			m_kamikazeTriggered 															= true;
			m_kamikazeWasTriggered 															= true;
			Debug.Log(																		OwnerWeapon.OwnerTargetObj.Name + "'s Decoy Kamikaze against " + LookAtTarget.Name);
		}
	}

	public override void FireProjectile(Vector3 _position, Vector3 _forward)
	{
		m_transform.position 									= _position;
		m_shot 													= true;
		ResetSendTimer();
		m_sendTransformInfo 									= true;
		// The shot RPC goes to all clients, this one included, and carries the rigidbody velocity
		// from before the next lines set it to the owner's velocity.
		photonView.RPC("SendProjectileShot", PhotonTargets.All, LookAtTarget != null ? LookAtTarget.TargetID : -1, -1, m_transform.position, rigidbody.velocity);

		AccelerationForce										= MaxAccelerationForce = m_OwnerShip.CurrentSpeed;
		rigidbody.velocity										= OwnerWeapon.WeaponMount.Owner.rigidbody.velocity;
		m_hitRightTarget										= false;
	}


	public override void SetOwnerWeapon(ProjectileLauncher _ownerWeapon)
	{
		base.SetOwnerWeapon(_ownerWeapon);
	}

	/// <summary>
	/// Passing true zeroes the trails and restarts the 0.1 s timer. Passing false switches the
	/// trails back on.
	/// </summary>
	public void SetThrustersFXZero(bool _toZero)
	{
		if(_toZero)
		{
			m_reactivateThrusterFXTimer			= 0.1f;
		}
		for(int k=0; k<m_thrustersFX.Length; ++k)
		{
			m_thrustersFX[k].SetTrailsZero(_toZero);
		}
	}

	/// <summary>
	/// Write-only. InitLauncher overwrites the value with the launcher's type when the decoy is
	/// cloned.
	/// </summary>
	public DecoyTypes DecoyType
	{
		set{
			m_decoyType							= value;
		}
	}

	public override bool IsLocalPlayer
	{
		// Returns false when there is no owner weapon.
		get{
			if(OwnerWeapon)
				return OwnerWeapon.IsLocalPlayer;
			return false;
		}
	}
}
