/*
 * Holds one stage of a MultiPhaseWeapon: the WeaponEffect components on its PhaseEffects child, an
 * optional FX and a duration. Awake must collect the effects before SyncStats and SetMount pass
 * calls on to them. StartPhase shows the FX, starts the countdown and applies effects to ready
 * targets; Update reports the end to the weapon, and StopPhase hides the FX and stops the effects.
 */
using UnityEngine;
using System;

[Serializable]
public class Phase : MonoBehaviour{

	public bool StartWithTimer;
	public bool StartWithButton;
	public int Index;
	public CoolDownManager.CooldownState PhaseState;
	private WeaponEffect[] m_effects;
	public float PhaseDuration;
	private float m_progressionTimer;
	private bool m_phaseStarted;
	public Transform PhaseFX;
	private GraphicFX m_phaseFX;
	private Mount m_mount;
	private MultiPhaseWeapon m_phaseWeapon;

	void Awake(){
		if(transform.Find("PhaseEffects")){
			// Only the components on the PhaseEffects child are used; without that child, the
			// phase has no effects.
			m_effects = transform.Find("PhaseEffects").GetComponents<WeaponEffect>();
		}
		else{
			m_effects = new WeaponEffect[0];
		}		
	}

	public void SyncStats(StatsModifier _ownerStats){
		for(int i = 0; i < m_effects.Length; i++){
			m_effects[i].SyncStats(_ownerStats);
		}
	}

	public void SetMount(ShipMount _mount){
		m_mount = _mount;
		// Update needs this weapon reference to report the end of the phase.
		m_phaseWeapon = (MultiPhaseWeapon)m_mount.MountedFS;
		for(int i = 0; i < m_effects.Length; i++){
			m_effects[i].SetMount(_mount);
		}

		InstantiateFX();
	}

	private void InstantiateFX(){
		if(PhaseFX){
			m_phaseFX = ((Transform)Instantiate(PhaseFX)).GetComponent<GraphicFX>();
			m_phaseFX.name = "Phase" + Index + " FX";
			m_phaseFX.transform.parent = transform;
			m_phaseFX.transform.localPosition = Vector3.zero;
			m_phaseFX.transform.localRotation = Quaternion.identity;
			m_phaseFX.PosFollow = transform;
		}
	}

	// Use this for initialization
	void Start(){
	}
	
	// Update is called once per frame
	void Update(){
		// On the first frame at or below zero while started, Update reports the end. PhaseHasEnded
		// calls StopPhase, which clears m_phaseStarted, so the report happens once. A
		// PhaseDuration of 0 ends the phase on the next frame.
		if(m_progressionTimer > 0){
			m_progressionTimer -= Time.deltaTime;
		}
		else if(m_phaseStarted && m_progressionTimer <= 0){
			m_phaseWeapon.PhaseHasEnded(Index);
		}
	}
	
	public void SetWeaponEffectsPotency(float _potency){
		for(int i = 0; i < m_effects.Length; i++){
			m_effects[i].SetEffectPotency(_potency);
		}
	}
	
	public void ResetWeaponEffectsPotency(){
		for(int i = 0; i < m_effects.Length; i++){
			m_effects[i].ResetPotency();
		}
	}
	
	public void StartPhase(bool _permissionToAffect, TargetWeaponLockElement[] _targets, float _fireRate){
		if(m_phaseFX){
			m_phaseFX.SetActive(true);
		}
		m_phaseStarted = true;
		m_progressionTimer = PhaseDuration;
		
		for(int i = 0; i < _targets.Length; i++){
			// Effects are applied once, at start, and only to ready, non-null targets when
			// permitted.
			if(_permissionToAffect && _targets[i].Target != null && _targets[i].IsReady){
				Affect(_targets[i].Target, _fireRate);
			}
		}
	}
	
	public void StopPhase(bool _permissionToAffect){
		if(m_phaseFX){
			m_phaseFX.SetActive(false);
		}
		m_phaseStarted = false;
		m_progressionTimer = 0;
		
		for(int j = 0; j < m_effects.Length; j++){
			m_effects[j].StopEffect();
		}
	}
	
	private void Affect(TargetableObject _target, float _fireRate){
		// No hit position or direction exists here, so zero vectors are passed.
		Affect(_target, Vector3.zero, Vector3.zero, _fireRate);
	}

	private void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate){
		for(int i = 0; i < m_effects.Length; i++){
			m_effects[i].Affect(_target, _hitPos, _hitDir, _fireRate);
		}
	}
	
	public float ProgressionTime{
		get{return m_progressionTimer;}
	}

	public Mount WeaponMount{
		get{return m_mount;}
	}
}
