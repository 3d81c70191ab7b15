/*
 * Runs a weapon as a chain of Phase components taken from the current mark's yin and yan modes. A
 * local button press broadcasts SendStartNextPhase to all peers, and each peer stops the running
 * phase and starts the requested one. Each Phase counts itself down and calls PhaseHasEnded. That
 * method chains to the next phase if it starts on a timer; otherwise it resets CurrentPhaseIndex
 * to -1 and consumes resources. An ending AbsorbDamage effect also moves the chain forward.
 */
using UnityEngine;

public class MultiPhaseWeapon : FiringSystem {
	
	public bool UseOwnerToAffect;
	/// <summary>
	/// -1 means no phase is running; any other value is an index into CurrentModePhases.
	/// </summary>
	public int CurrentPhaseIndex = -1;
	
	private Phase[] m_yinPhases;
	private Phase[] m_yanPhases;
	
	/// <summary>
	/// Latches a press so that one press sends at most one start RPC; it is cleared on release.
	/// </summary>
	private bool m_buttonPressed;
	
	public override void SyncStats(StatsModifier _ownerStats){
		base.SyncStats(_ownerStats);
		
		m_yinPhases = WeaponMount.CurrentMarkInfo.YinMode.PhasesList;
		m_yanPhases = WeaponMount.CurrentMarkInfo.YanMode.PhasesList;
		
		if(m_yinPhases != null){
			for(int i = 0; i < m_yinPhases.Length; i++){
				m_yinPhases[i].SyncStats(OwnerStats);
				m_yinPhases[i].SetMount((ShipMount)WeaponMount);
			}
		}
		else{
			// Null lists become empty arrays so that the Length loops and checks elsewhere still
			// work.
			m_yinPhases = new Phase[0];
		}

		if(m_yanPhases == null){
			m_yanPhases = new Phase[0];
		}

		// Yan phases are only synced when they can be selected, because CurrentModePhases returns
		// the yin list whenever UseSameWeaponEffect is set.
		if(WeaponMount.IsGuantriCompatible && !UseSameWeaponEffect){
			for(int i = 0; i < m_yanPhases.Length; i++){
				m_yanPhases[i].SyncStats(OwnerStats);
				m_yanPhases[i].SetMount((ShipMount)WeaponMount);
			}
		}
		
		m_statsSynched = true;
		
		m_initialized = true;
	}
	
	// Use this for initialization
	void Start(){
		base.Start();
	}
	
	// Update is called once per frame
	void Update(){
		base.Update();
		
		if(m_firingTimer < FireRate){
			m_firingTimer += Time.deltaTime;
		}
		else if(m_firingTimer > FireRate){
			m_firingTimer = FireRate;
		}
	}
	
	protected override void UpdateShooting(){
		if(IsLocalPlayer){
			bool resourceAvailable = ResourcesAvailable();
			
			if(!m_buttonPressed){
				if((IsFiring || m_touched) && resourceAvailable){
					m_buttonPressed = true;

					if(IsLocalPlayer){
						WeaponMount.IsFiring = true;
					}
					
					// Requires a full timer and an existing next phase marked StartWithButton;
					// with index -1 and three phases, this requests phase 0.
					if(m_firingTimer >= FireRate &&
					   CurrentPhaseIndex+1 < CurrentModePhases.Length && CurrentModePhases[CurrentPhaseIndex+1].StartWithButton){
						photonView.RPC("SendStartNextPhase", PhotonTargets.All, CurrentPhaseIndex+1);
					}
				}
			}
			else{
				if(WeaponMount.IsFiring && (!IsFiring && !m_touched)){
					m_buttonPressed = false;
					StopShooting();
				}
			}
		}
	}
	
	public override void SetWeaponEffectsPotency(float _potency){
		base.SetWeaponEffectsPotency(_potency);
		//with CurrentModePhases
		for(int i = 0; i < CurrentModePhases.Length; i++){
			CurrentModePhases[i].SetWeaponEffectsPotency(_potency);
		}
	}
	
	public override void ResetWeaponEffectsPotency(){
		base.ResetWeaponEffectsPotency();
		//with CurrentModePhases
		for(int i = 0; i < CurrentModePhases.Length; i++){
			CurrentModePhases[i].ResetWeaponEffectsPotency();
		}
	}
	
	public override void EffectHasEnded(WeaponEffect _effect){
		// Ending an AbsorbDamage effect ends the current phase and, if another phase remains,
		// starts it on every peer.
		if(_effect is AbsorbDamage){
			StopPhase(CurrentPhaseIndex);
			if(CurrentPhaseIndex < CurrentModePhases.Length - 1){
				photonView.RPC("SendStartNextPhase", PhotonTargets.All, CurrentPhaseIndex+1);
			}
		}
	}
	
	private void StartPhase(int _id){
		CurrentPhaseIndex = _id;

		TargetWeaponLockElement[] targets;

		if(!UseOwnerToAffect){
			targets = WeaponMount.WLS.LockedTargets;
		}
		else{
			// A phase that affects the owner builds a single ready target from the owner's ID
			// instead of using the locked targets.
			targets = new TargetWeaponLockElement[1];
			targets[0] = new TargetWeaponLockElement();
			targets[0].Target = ConnectedShipList.GetTargetableObjectFromID(WeaponMount.WLS.OwnerTargetID);
			targets[0].IsReady = true;
		}
		
		// Only the master client or the local player, as EffectDoneByLocalPlayer decides, applies
		// effects; other peers still run the phase's FX and timer.
		bool permissionToAffect = !EffectDoneByLocalPlayer ? PhotonNetwork.isMasterClient :
								    IsLocalPlayer;
		
		if(WeaponCooldownManager == null){
			Debug.LogError(WeaponMount.Owner.name + " " + WeaponMount.Name + "'s  CooldownManager is null");
		}

		(WeaponCooldownManager as CoolDownPhaseManager).SetPhase(CurrentModePhases[CurrentPhaseIndex]);
		
		if(CurrentModePhases[CurrentPhaseIndex] == null){
			Debug.Log("Starting Phase " + CurrentPhaseIndex);
			Debug.LogError(WeaponMount.Owner.name + " " + WeaponMount.Name + "Null Phase");
		}

		CurrentModePhases[CurrentPhaseIndex].StartPhase(permissionToAffect, targets, FireRate);
	}
	
	public void StopPhase(int _id){
		CurrentModePhases[_id].StopPhase(!EffectDoneByLocalPlayer ? PhotonNetwork.isMasterClient :
										   IsLocalPlayer);
	}
	
	public void PhaseHasEnded(int _index){
		StopPhase(_index);
		// Chains directly, without an RPC; a next phase not marked StartWithTimer ends the chain
		// and consumes resources.
		if(CurrentPhaseIndex < CurrentModePhases.Length - 1 && CurrentModePhases[CurrentPhaseIndex+1].StartWithTimer){
			StartPhase(CurrentPhaseIndex + 1);
		}
		else{
			CurrentPhaseIndex = -1;
			for(int i = 0; i < FSResources.Length; i++){
	   			FSResources[i].ConsumeResource();
			}
		}
	}

	public override void ResetCooldownActivation(){
		base.ResetCooldownActivation();

		if(CurrentPhaseIndex >= 0){
			StopPhase(CurrentPhaseIndex);

			//consume fs resources if the phase is in use
			if(CurrentModePhases[CurrentPhaseIndex].PhaseState == CoolDownManager.CooldownState.InUse){
				for(int i = 0; i < FSResources.Length; i++){
		   			FSResources[i].ConsumeResource();
				}				
			}
			else{
				// A phase that is not in use returns the activation by resetting the cooldown to
				// Ready.
				WeaponCooldownManager.ResetActivation(CoolDownManager.CooldownState.Ready);
			}

			CurrentPhaseIndex = -1;
		}
	}
	
	[RPC]
	protected void SendStartNextPhase(int _phaseToStart){
		// A request for the phase already running is ignored, so a repeated RPC does not restart
		// it.
		if(_phaseToStart != CurrentPhaseIndex){
			if(CurrentPhaseIndex >= 0){
				StopPhase(CurrentPhaseIndex);
			}
			StartPhase(_phaseToStart);
		}
	}
	
	private Phase[] CurrentModePhases{
		get{
			// With UseSameWeaponEffect, both modes share the yin phases.
			if(UseSameWeaponEffect){
				return m_yinPhases;
			}
			else{
				return WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yin ? m_yinPhases : m_yanPhases;
			}
		}
	}
	
	public Phase CurrentPhase{
		get{
			return CurrentPhaseIndex >= 0 ? CurrentModePhases[CurrentPhaseIndex] : null;
		}
	}
}
