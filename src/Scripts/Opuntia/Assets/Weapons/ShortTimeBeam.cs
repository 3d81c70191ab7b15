/*
 * Fires beams in short bursts. A burst starts once the recharge timer is full and firing is
 * requested, and beams run while that timer stays below ActiveTime. Each beam slot pairs an FX
 * from RayBeamFX with a remembered aimed target and a running damage total. ShootBeam picks or
 * keeps each slot's target, and CheckforCollider traces to it and hands hits to DealDamage, which
 * deals damage on each FireRate tick up to a cap per burst.
 */
using UnityEngine;public class ShortTimeBeam : Beam{public float ActiveTime;protected float m_rechargeTimer;private bool m_consumeAmmo;private TargetWeaponLockElement[] m_alreadyAimedTargets;private float[] m_beamDamageDealt;private System.Collections.Generic.List<GraphicFX> m_lastFXList;private bool m_updateMaximumTarget;public float RechargeTime=2f;public override void SyncStats(StatsModifier _ownerStats){if(!m_statsSynched){base.SyncStats(_ownerStats);m_beamDamageDealt=new float[RayBeamFX.Capacity];m_alreadyAimedTargets=new TargetWeaponLockElement[RayBeamFX.Capacity];for(int i=0;i<m_alreadyAimedTargets.Length;i++){m_alreadyAimedTargets[i]=new TargetWeaponLockElement();}
m_lastFXList=RayBeamFX;}
m_firingTimer=0;}
/// <summary>
/// Firing subtracts RechargeTime, so a burst can start only from a full timer.
/// </summary>
protected void Update(){base.Update();if(m_rechargeTimer<RechargeTime){m_rechargeTimer+=Time.deltaTime;}
else if(m_rechargeTimer>RechargeTime){m_rechargeTimer=RechargeTime;}}
public override void UpdateMode(){BaseUpdateMode();m_updateMaximumTarget=true;}
/// <summary>
/// Matches both slot arrays to the lock system's maximum targets. Going from 2 to 4 fills slots 3
/// and 2 with fresh lock elements and zero damage.
/// </summary>
private void UpdateMaximumTarget(){int targetNumber=m_alreadyAimedTargets.Length;int weaponMountable=WeaponMount.WLS.CurrentMaxTargets;if(weaponMountable>targetNumber){System.Array.Resize(ref m_alreadyAimedTargets,weaponMountable);System.Array.Resize(ref m_beamDamageDealt,weaponMountable);for(int i=weaponMountable-1;i>=targetNumber;i--){m_alreadyAimedTargets[i]=new TargetWeaponLockElement();m_beamDamageDealt[i]=0;}}
else{for(int i=targetNumber-1;i>=weaponMountable;i--){m_alreadyAimedTargets[i]=null;}
System.Array.Resize(ref m_alreadyAimedTargets,weaponMountable);System.Array.Resize(ref m_beamDamageDealt,weaponMountable);}
m_lastFXList=RayBeamFX;m_updateMaximumTarget=false;}
/// <summary>
/// Clearing every frame lets a target take at most one hit per frame across all beams.
/// </summary>
protected override void UpdateShooting(){m_alreadyHitTargets.Clear();if(IsFiring||m_touched){if(ResourcesAvailable()&&IsFiring&&(m_rechargeTimer>=RechargeTime)){if(!CurrentModeTargetRequired||WeaponMount.WLS.AtLeast1TargetReady()){if(m_updateMaximumTarget){UpdateMaximumTarget();}
// Subtracting keeps any overshoot. With RechargeTime 2 and ActiveTime 0.5, beams run for 0.5 s,
// then rest for 1.5 s.
m_consumeAmmo=true;m_rechargeTimer-=RechargeTime;for(int i=0;i<m_lastFXList.Count;i++){m_beamDamageDealt[i]=0;}}}}
if(m_rechargeTimer<ActiveTime){if(m_firingTimer<FireRate){m_firingTimer+=Time.deltaTime;}
else if(m_firingTimer>FireRate){m_firingTimer=FireRate;}
bool beamStatus=ShootBeam();if(IsLocalPlayer){WeaponMount.IsFiring=beamStatus;}}
else{StopShooting();}}
public override void StopShooting(){if(m_rayStarted){m_rayStarted=false;for(int i=0;i<m_lastFXList.Count;i++){m_lastFXList[i].SetActive(false);}
for(int i=0;i<m_alreadyAimedTargets.Length;i++){m_alreadyAimedTargets[i].ResetTarget(null,0);}
m_firingTimer=0;BaseStopShooting();}}
/// <summary>
/// The flag set at the start of a burst is cleared here, so a burst charges once, and only the
/// local player spends FSResources.
/// </summary>
protected override void ConsumeResources(int _nbConsumption=1){if(m_rayStarted){if(m_consumeAmmo){m_consumeAmmo=false;WeaponMount.UpdateShotAmount();if(IsLocalPlayer){for(int i=0;i<_nbConsumption;i++){for(int j=0;j<FSResources.Length;j++){FSResources[j].ConsumeResource();}}}}}}
/// <summary>
/// A slot without an aimed target takes the lock with the same index. A slot past the end of the
/// lock list takes the previous lock unless AlternateShotStart is set.
/// </summary>
protected override bool ShootBeam(){TargetWeaponLockElement[] lockedTargets=WeaponMount.WLS.LockedTargets;Vector3 startingPos=Vector3.zero;bool firingStatus=WeaponMount.WLS.AtLeast1TargetReady();for(int i=0;i<m_lastFXList.Count;i++){startingPos=m_lastFXList[i].transform.position;if(firingStatus||m_alreadyAimedTargets[i].Target!=null){m_rayStarted=true;if(m_alreadyAimedTargets[i].Target==null){int lockedTargetID=-1;if(i<lockedTargets.Length){if((lockedTargets[i]!=null)&&(lockedTargets[i].IsReady)){lockedTargetID=i;}}else{if(!AlternateShotStart){if((lockedTargets[i-1]!=null)&&(lockedTargets[i-1].IsReady)){lockedTargetID=i-1;}}}
if(lockedTargetID!=-1){if(IsRemote){startingPos=m_lastFXList[i].transform.position=m_lastRemotePosition[i]=FindBestRemotePosition(lockedTargets[lockedTargetID].Target,lockedTargets[lockedTargetID].LockedPosition,lockedTargets[lockedTargetID].SelectedLockablePointIndex);}
bool hitFound=CheckforCollider(i,startingPos,lockedTargets[lockedTargetID].LockedPosition);if(hitFound){m_alreadyAimedTargets[i].ResetTarget(lockedTargets[lockedTargetID].Target,lockedTargets[lockedTargetID].SelectedLockablePointIndex);m_lastFXList[i].SetActive(true);}}
else{m_lastFXList[i].SetActive(false);}
if(LoseLockAfterFire){WeaponMount.WLS.AddTargetToReset(i);}}
else{if(IsRemote){startingPos=m_lastRemotePosition[i];}
bool chargeExecution=CheckforCollider(i,startingPos,m_alreadyAimedTargets[i].LockedPosition);if(chargeExecution){m_lastFXList[i].SetActive(true);}
else{m_alreadyAimedTargets[i].ResetTarget(null,0);}}}
else if(!CurrentModeTargetRequired){m_rayStarted=true;Vector3 position=new Vector3(startingPos.x+transform.forward.x*Range,startingPos.y+transform.forward.y*Range,startingPos.z+transform.forward.z*Range);bool hitFound=CheckforCollider(i,startingPos,position);if(!hitFound){m_lastFXList[i].SetLine(position);}
if(!m_lastFXList[i].LastActive){m_lastFXList[i].SetActive(true);}}}
if(m_rayStarted){ConsumeResources();if(m_firingTimer>=FireRate){m_firingTimer=m_firingTimer-FireRate;}}
return m_rayStarted;}
/// <summary>
/// The local player or the master client applies damage, as EffectDoneByLocalPlayer chooses;
/// EffectDoneByBoth lets either apply it. Only Ship or CarrierPart colliders take damage.
/// </summary>
protected override bool CheckforCollider(int _beamID,Vector3 _startingPos,Vector3 _endPos){RaycastHit hit;bool hitFound=false;Debug.DrawLine(_startingPos,_endPos,Color.red,10.0f);if(Physics.Linecast(_startingPos,_endPos,out hit,ConnectedShipList.IgnoreProjectileLayerMask)){hitFound=true;m_lastFXList[_beamID].SetLine(hit.point,true);if((EffectDoneByLocalPlayer?IsLocalPlayer:PhotonNetwork.isMasterClient)||(EffectDoneByBoth&&(PhotonNetwork.isMasterClient||IsLocalPlayer))){if(hit.collider.tag=="Ship"||hit.collider.tag=="CarrierPart"){TargetableObject target=null;target=UnityEngineExtensions.RetreiveTargetObjFromCollider(hit.collider);DealDamage(_beamID,target);}}}
else{m_lastFXList[_beamID].SetLine(_endPos);}
return hitFound;}
/// <summary>
/// The total grows even when the cap skips UpdateHit.
/// </summary>
protected void DealDamage(int _beamID,TargetableObject _target){if((m_firingTimer>=FireRate)&&_target){if(ElligibleTeamHit(_target)&&(!m_alreadyHitTargets.Contains(_target.TargetID))){m_alreadyHitTargets.Add(_target.TargetID);if((m_beamDamageDealt[_beamID])<NormalDamageDealt){UpdateHit(_target,Vector3.zero);}
m_beamDamageDealt[_beamID]+=m_stats.Damage;}}}
/// <summary>
/// With ActiveTime 0.5, Damage 20 and FireRate 0.1 this gives 100, so five hits, at totals 0 to 80.
/// </summary>
private float NormalDamageDealt{get{return((ActiveTime*m_stats.Damage)/FireRate);}}
private void OnDrawGizmos(){for(int i=0;i<m_remotePosition.Length;i++){Gizmos.DrawWireSphere(m_remotePosition[i],10);}}
/// <summary>
/// Returns the array itself; a resize swaps in a new one.
/// </summary>
public TargetWeaponLockElement[] AlreadyAimedTargets{get{return m_alreadyAimedTargets;}}}
