/*
 * Fires instant-hit beams. In each round, every active beam row shoots ShotsPerRound raycasts at a
 * locked target, or straight ahead when no target is required. Each raycast is offset by a seeded
 * random scatter and drawn with a GraphicFX made in advance. SyncStats must run first to build the
 * FX grids, and PositionWeapons then ties them to the two weapon aimers. Update refills the firing
 * timer and derives the random seed. UpdateShooting fires once the timer is full, and
 * CheckforCollider cuts each line at the first hit and applies the hit on the permitted peer.
 */
using UnityEngine;

public class LinecastWeapon : FiringSystem {

	public Vector3 FiringRandom;

	/// <summary>
	/// FX grids are indexed [beam row, projectile]. GetModeGraphicFX returns the yin grid for mode
	/// 0 and the yan grid otherwise, and the yan grid is only allocated when the mount
	/// IsGuantriCompatible.
	/// </summary>
	private GraphicFX[,] m_yinGraphicFXList;
	private GraphicFX[,] m_yanGraphicFXList;
	/// <summary>
	/// -1 means the seed is not yet derived. After Update fills it, each projectile reseeds Unity's
	/// Random with it and increments it, so instances with the same names and the same shot count
	/// draw the same scatter sequence.
	/// </summary>
	private int m_randomSeed = -1;
	/// <summary>
	/// Parity (0 or 1) of the beam rows allowed to fire next when AlternateShotStart is set; it
	/// toggles after every round that fired.
	/// </summary>
	private int m_shootModulo = 0;
	private AudioSourceController m_endAudio;

	public override void SyncStats(StatsModifier _ownerStats){
		// The guard makes the FX objects get instantiated only once, even if stats are synced
		// again.
		if(!m_statsSynched){
			m_statsSynched = true;

			base.SyncStats(_ownerStats);

			GraphicFX tempFX;

			int multiplicator = 1;
			multiplicator *= 2;
			// There are two rows, one per weapon aimer: PositionWeapons binds even rows to aimer 0
			// and odd rows to aimer 1.
			m_yinGraphicFXList = new GraphicFX[multiplicator, ShotsPerRound];

			if( YinTargetManagement != FiringSystem.TargetManagements.DIVID ||
				YanTargetManagement != FiringSystem.TargetManagements.DIVID){
				YanTargetManagement = YinTargetManagement = (FiringSystem.TargetManagements)1;
				Debug.Log(OwnerTargetObj.Name + "'s " + WeaponMount.Name + " is not Divide. Linecast weapon only support Divide target management");
			}

			if(WeaponMount.IsGuantriCompatible){
				multiplicator = 1;
				multiplicator *= 2;
				m_yanGraphicFXList = new GraphicFX[multiplicator, ShotsPerRound];
			}

			GraphicFX[,] tempFXList = null;

			// Builds FX for yin, and for yan only on gauntri-compatible mounts; if a mode has no
			// MainFX, its grid keeps null entries.
			for(int i = 0; i < (WeaponMount.IsGuantriCompatible ? 2 : 1); i++){
				Transform currentEffectMainFX = i == 0 ? WeaponMount.CurrentMarkInfo.YinMode.MainFX :
																WeaponMount.CurrentMarkInfo.YanMode.MainFX;

				tempFXList = GetModeGraphicFX(i);
				if(currentEffectMainFX){
					for(int j = 0; j < tempFXList.GetLength(0); j++){
						for(int k = 0; k < ShotsPerRound; k++){
							tempFX = ((Transform)Instantiate(currentEffectMainFX,
													   Vector3.zero,
													   Quaternion.identity)).gameObject.GetComponent<GraphicFX>();
							// j*ShotsPerRound + k is the same flat beam ID that CheckforCollider
							// decodes back into [j, k].
							tempFX.name = WeaponMount.Owner.name + " " + WeaponMount.Name + " #" + (j*ShotsPerRound + k).ToString();
							tempFX.transform.parent = transform;
							tempFX.transform.ResetLocal();

							if(tempFX is BulletFX){
								((BulletFX)tempFX).FiringSys = this;
							}

							tempFXList[j, k] = tempFX;
						}
					}
				}
			}

			m_initialized = true;
		}
	}

	public override void PositionWeapons(){
		base.PositionWeapons();
		if(m_weaponAimers[0] != null){
			GraphicFX[,] tempFXList = null;

			for(int i = 0; i < (WeaponMount.IsGuantriCompatible ? 2 : 1); i++){
				tempFXList = GetModeGraphicFX(i);

				for(int j = 0; j < tempFXList.GetLength(0); j++){
					for(int k = 0; k < tempFXList.GetLength(1); k++){
						tempFXList[j, k].PosFollow = m_weaponAimers[j % 2 == 0 ? 0 : 1].transform;
					}
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		base.Start();

		Transform endTransform = transform.Find("EndAudio");
		if(endTransform){
			m_endAudio = endTransform.GetComponent<AudioSourceController>();
			// The end-audio source is moved under FXWorld so EndAudio can place it at a beam's end
			// point without it moving with the weapon.
			m_endAudio.transform.parent = GameObject.Find("FXWorld").transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();

		// The timer fills up to FireRate and is clamped there, and a fired round subtracts
		// FireRate, so rounds are at least FireRate seconds apart.
		if(m_firingTimer < FireRate){
			m_firingTimer += Time.deltaTime;
		}
		else if(m_firingTimer > FireRate){
			m_firingTimer = FireRate;
		}

		if(m_ownerTargetObj != null && m_randomSeed == -1){
			if(m_ownerTargetObj.Name.Length > 1){
				// The seed depends only on the owner's name and the room name. It is recomputed
				// each frame only while it is still -1.
				m_randomSeed = m_ownerTargetObj.Name[0] + m_ownerTargetObj.Name[1];
			}
			if(PhotonNetwork.playerList.Length > 0){
				string roomname = PhotonNetwork.room.name;
				m_randomSeed += roomname[0] + (roomname.Length > 2 ? roomname[2] : roomname[0]) +  (roomname.Length > 3 ? roomname[3] : roomname[0]);
			}
		}
	}

	protected override void UpdateShooting(){
		if((IsFiring || m_touched) && ResourcesAvailable()){
			bool shootFired = false;
			if(m_firingTimer >= FireRate){
				shootFired = ShootLinecast();

				if(IsLocalPlayer && WeaponMount.IsFiring != shootFired){
					WeaponMount.IsFiring = shootFired;
				}

				ApplyAmount();
			}
		}
		else if(IsLocalPlayer && WeaponMount.IsFiring || !IsLocalPlayer){
			StopShooting();
		}
	}

	private bool ShootLinecast(){
		bool didLinecast = false;

		// All three cases call UpdateDividShooting; any other value leaves the result false.
		switch(TargetManagement){
		case FiringSystem.TargetManagements.DIVID:			
			didLinecast = UpdateDividShooting();
			break;
		case FiringSystem.TargetManagements.ADD:
			didLinecast = UpdateDividShooting();
			break;
		case FiringSystem.TargetManagements.SPREAD:
			didLinecast = UpdateDividShooting();
			break;
		}

		return didLinecast;
	}

	protected override bool UpdateDividShooting(){
		bool oneBeamActive = false;

		TargetWeaponLockElement[] targets = WeaponMount.WLS.ReadyTargets;
		int index;

		Vector3 direction;

		for(int beam = 0; beam < GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode).GetLength(0); beam++){
			// With AlternateShotStart, only rows whose parity matches m_shootModulo fire, so rows
			// 0 and 1 take turns between rounds.
			if(!AlternateShotStart || beam % 2 == m_shootModulo){

				if(targets.Length > 0){
					oneBeamActive =  true;
					index = -1;
						
					// Only rows 0 and 1 pick a target. With one target, row 1 gets 1 % 1 = 0 and
					// both rows aim at it; with three targets, the rows use targets 0 and 1.
					if(beam < 2){
						if(beam < targets.Length){
							index = beam;
						}
						else{
							index = beam % targets.Length;
						}
					}
					
					if(index != -1){				
						float lockedDistance = (targets[index].LockedPosition - transform.position).magnitude;
						// Scatter grows with distance: Scattering 4 at 50 units with Range 100
						// gives a sphere of radius 2 around the locked point.
						float offset = Scattering * (lockedDistance / Range);						
						
						for(int projectile = 0; projectile < ShotsPerRound; projectile++){
							GraphicFX tempFX = GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode)[beam, projectile];

							UnityEngine.Random.seed = m_randomSeed++;

							Vector3 random = FiringRandom = UnityEngine.Random.insideUnitSphere;
							Vector3 endPoint = targets[index].LockedPosition + (random * offset);
							
							direction = endPoint - transform.position;
							Vector3 directionN = direction.normalized;
							
							// On a miss the line is drawn out to full Range plus the scatter
							// offset; on a hit, CheckforCollider has already set the line.
							if(!CheckforCollider(beam*ShotsPerRound + projectile, transform.position, directionN)){
								tempFX.SetLine(transform.position + directionN * Range + random * ScatterMaxRange, false);
							}
							
							// Only the first projectile of each beam plays sound.
							tempFX.SoundEnabled = projectile == 0;
							tempFX.SetActive(true);

							// A BulletFX gets a back-reference to this weapon only when an
							// end-audio source exists, and only once.
							if(m_endAudio && tempFX is BulletFX && ((BulletFX)tempFX).LinecastWeapon == null){
								((BulletFX)tempFX).LinecastWeapon = this;
							}

							UpdateAmount();
						}

						if(LoseLockAfterFire){
							WeaponMount.WLS.AddTargetToReset(index);
						}
					}
				}
				else if(!CurrentModeTargetRequired){
					oneBeamActive = true;

					// With no target, the beam aims straight ahead at Range and scatters within
					// ScatterMaxRange.
					Vector3 aimPos = transform.position + transform.forward * Range;

					for(int projectile = 0; projectile < ShotsPerRound; projectile++){
						GraphicFX tempFX = GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode)[beam, projectile];
						
						UnityEngine.Random.seed = m_randomSeed++;
						Vector3 random = FiringRandom = UnityEngine.Random.insideUnitSphere;
						Vector3 newPos = aimPos + random * ScatterMaxRange;
	
						direction = newPos - transform.position;
							
						if(!CheckforCollider(beam*ShotsPerRound + projectile, transform.position, direction)){
							tempFX.SetLine(newPos, false);
						}
						
						tempFX.SoundEnabled = projectile == 0;
						tempFX.SetActive(true);

						if(m_endAudio && tempFX is BulletFX && ((BulletFX)tempFX).LinecastWeapon == null){
							((BulletFX)tempFX).LinecastWeapon = this;
						}

						UpdateAmount();
					}
				}
			}
		}

		if(oneBeamActive){
			if(IsLocalPlayer){
				// Resources are consumed once per round, not once per beam, and only by the local
				// player.
				for(int i = 0; i < FSResources.Length; i++){
	   				FSResources[i].ConsumeResource();
				}
			}
			m_shootModulo = (m_shootModulo + 1) % 2;
			// Because Update clamps the timer at FireRate, subtracting FireRate here empties it
			// and starts the next wait.
			m_firingTimer -= FireRate;
		}

		return oneBeamActive;
	}

	private bool CheckforCollider(int _beamID, Vector3 _startingPos, Vector3 _direction){
		bool firstRaycastCollide = false;
		RaycastHit hit;

		// The raycast reaches up to ExtendedRange, while a drawn miss uses Range.
		if(Physics.Raycast(_startingPos, _direction, out hit,
								ExtendedRange, ConnectedShipList.IgnoreProjectileLayerMask)){
			firstRaycastCollide = true;

			// Decodes the flat ID: with ShotsPerRound 3, ID 5 becomes row 5 / 3 = 1 and projectile
			// 5 % 3 = 2.
			GraphicFX tempFX = GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode)[_beamID / ShotsPerRound, 
																						_beamID % ShotsPerRound];
			tempFX.SetLine(hit.point, true);

			// The hit is applied by the master client or local player when EffectDoneByBoth is
			// set; otherwise EffectDoneByLocalPlayer picks one of them. Other peers only draw the
			// line.
			if(((EffectDoneByBoth && (PhotonNetwork.isMasterClient || IsLocalPlayer)) ||
			    (!EffectDoneByLocalPlayer ? PhotonNetwork.isMasterClient : IsLocalPlayer))){

				TargetableObject hitObj = null;
				if(hit.collider.tag == "Ship" || hit.collider.tag == "CarrierPart"){
					hitObj = hit.collider.RetreiveTargetObjFromCollider();
					if(hitObj && ElligibleTeamHit(hitObj)){
						// A BulletFX defers the hit, receiving the target ID and the hit point in
						// the target's local space; other FX apply the hit at once.
						if(tempFX is BulletFX){
							((BulletFX)tempFX).SetNextID(hitObj.TargetID, 
									                     hitObj.transform.InverseTransformPoint(hit.point));
						}
						else{
							UpdateHit(hitObj, hit.point);
						}
					}
				}
			}
		}

		return firstRaycastCollide;
	}

	public void EndAudio(Vector3 _position){
		if(m_endAudio){
			m_endAudio.transform.position = _position;
			m_endAudio.Play();
		}
	}

	private GraphicFX[,] GetModeGraphicFX(int _mode){
		return _mode == 0 ? m_yinGraphicFXList : m_yanGraphicFXList;
	}

	public int RandomSeed{
		get{return m_randomSeed;}
	}
}
