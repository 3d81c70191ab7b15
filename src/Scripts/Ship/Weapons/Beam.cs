/*
 * Drives a continuous beam weapon with two fire modes, Yin and Yan, each owning a pool of beam
 * effects created once in SyncStats. Each UpdateShooting call accumulates the fire timer, lets
 * ShootBeam pair every beam of the current mode with a locked target (or fire straight ahead), and
 * linecasts each beam to draw it and deal damage. Damage and resource use only happen on ticks
 * where the timer has reached FireRate, and m_alreadyHitTargets is cleared at the start of each
 * pass so a target is damaged at most once per pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class Beam : FiringSystem
{
	protected List<GraphicFX> m_yinRayBeamList;
	protected List<GraphicFX> m_yanRayBeamList;

	protected bool m_rayStarted;
	protected List<int> m_alreadyHitTargets = new List<int>();

	public Beam()
	{
	}

	/// <summary>
	/// Guarded by m_statsSynched so the pools are built once. A local mount with capacity 1 gets 2
	/// beams, so PositionWeapons can give one to each aimer.
	/// </summary>
	public override void SyncStats(StatsModifier _ownerStats)
	{
		if(!m_statsSynched)
		{
			base.SyncStats(_ownerStats);
			m_lastRemotePosition = new Vector3[WeaponMount.WLS.CurrentMaxTargets];

			int newYinCapacity = (int)WeaponMount.PartStats.YinStats[(int)Stats.PartStat.CAPACITY];
			if(newYinCapacity == 1 && !IsRemote)
			{
				newYinCapacity *= 2;
			}
			m_yinRayBeamList = new List<GraphicFX>(newYinCapacity);
			InstantiateBeamFX("Yin", ref m_yinRayBeamList, newYinCapacity);

			int newYanCapacity = (int)WeaponMount.PartStats.YanStats[(int)Stats.PartStat.CAPACITY];
			if(newYanCapacity == 1 && !IsRemote)
			{
				newYanCapacity *= 2;
			}
			m_yanRayBeamList = new List<GraphicFX>(newYanCapacity);
			InstantiateBeamFX("Yan", ref m_yanRayBeamList, newYanCapacity);

			m_statsSynched = true;
			m_initialized = true;
		}
	}

	private void InstantiateBeamFX(string 	_mode, ref List<GraphicFX> _fxList, int _capacity)
	{
		// Any mode string other than "Yin" selects the Yan effect.
		Transform newBeamFX = _mode == "Yin" ? WeaponMount.CurrentMarkInfo.YinMode.MainFX : WeaponMount.CurrentMarkInfo.YanMode.MainFX;
		GraphicFX newFX;
		for(int i = 0 ; i < _capacity ; i ++)
		{
			newFX = ((Transform)Instantiate(newBeamFX)).gameObject.GetComponent<GraphicFX>();
			InitBeamFX(_mode, ref newFX, i);
			_fxList.Add(newFX);
		}
	}

	protected virtual void InitBeamFX(string _mode, ref GraphicFX _fx, int _id)
	{
		_fx.name = _mode + " " + WeaponMount.Name + " #" + _id;

		// Remote beams stay unparented because PositionWeapons places them in world space.
		if(!IsRemote)
			_fx.transform.parent = transform;

		_fx.transform.ResetLocal(true);
	}

	public override void PositionWeapons()
	{
		base.PositionWeapons();
		if(IsRemote)
		{
			for(int i = 0 ; i < m_yinRayBeamList.Count ; i++)
			{
				((BeamFX)m_yinRayBeamList[i]).transform.position = m_remotePosition[0];
			}
			for(int i = 0 ; i < m_yanRayBeamList.Count ; i++)
			{
				((BeamFX)m_yanRayBeamList[i]).transform.position = m_remotePosition[0];
			}
		}
		else if(m_weaponAimers[0] != null)
		{
			for(int i = 0 ; i < m_yinRayBeamList.Count ; i++)
			{
				((BeamFX)m_yinRayBeamList[i]).PosFollow = i % 2 == 0 ? m_weaponAimers[0].transform : m_weaponAimers[1].transform;
				m_yinRayBeamList[i].transform.parent = transform;
			}
			for(int i = 0 ; i < m_yanRayBeamList.Count ; i++)
			{
				((BeamFX)m_yanRayBeamList[i]).PosFollow = i % 2 == 0 ? m_weaponAimers[0].transform : m_weaponAimers[1].transform;
				m_yanRayBeamList[i].transform.parent = transform;
			}
		}
	}

	private void Update()
	{
		base.Update();
	}

	protected void BaseUpdateMode()
	{
		base.UpdateMode();
	}

	public override void UpdateMode()
	{
		BaseUpdateMode();

		// The list picked here is the mode not now selected, because the index 1 list is Yan.
		// Switching to Yin therefore stops the Yan beams, and the reverse.
		StopShooting(GetRayBeamFXMode((int)WeaponMount.PartStats.CurrentMode == (int)Stats.PartMode.Yin ? 1 : 0));

		List<GraphicFX> 	newRayList = GetRayBeamFXMode((int)WeaponMount.PartStats.CurrentMode == (int)Stats.PartMode.Yin ? 1 : 0);
		if(newRayList != null)
		{
			// Hides every beam unconditionally, since DeactivateBeam does nothing unless
			// m_rayStarted is set.
			for(int i = 0 ; i < newRayList.Count ; i++)
			{
				newRayList[i].SetActive(false);
			}
		}
	}

	protected override void UpdateShooting()
	{
		// Cleared each pass, so DealDamage can hit each target once per pass.
		m_alreadyHitTargets.Clear();

		if(IsFiring || m_touched)
		{
			if(ResourcesAvailable())
			{
				// The timer climbs toward FireRate and is clamped back to it on a later pass if an
				// increment overshot. ConsumeResources then subtracts FireRate when it is reached.
				if(m_firingTimer < FireRate)
				{
					m_firingTimer += Time.deltaTime;
				}
				else if(m_firingTimer > FireRate)
				{
					m_firingTimer = FireRate;
				}

				bool newRay = ShootBeam();
				// Only the local player writes the mount's firing flag, and only when it changes.
				if(IsLocalPlayer && WeaponMount.IsFiring != newRay)
				{
					WeaponMount.IsFiring = newRay;
				}
				if(newRay)
				{
					m_rayStarted = true;
				}
				else 
				{
					DeactivateBeam(RayBeamFX);
				}
				ApplyAmount();
			}
			else
			{
				if((IsLocalPlayer && WeaponMount.IsFiring) || !IsLocalPlayer)
					StopShooting();
			}
		}
		else
		{
			if((IsLocalPlayer && WeaponMount.IsFiring) || !IsLocalPlayer)
				StopShooting();
		}
	}

	protected void BaseStopShooting()
	{
		base.StopShooting();
	}

	public override void StopShooting()
	{
		StopShooting(RayBeamFX);
	}

	protected virtual void StopShooting(List<GraphicFX> _fxList)
	{
		BaseStopShooting();
		DeactivateBeam(_fxList);
	}

	protected void DeactivateBeam(List<GraphicFX> _fxList)
	{
		// Acts once per started ray. Only beams that were last active are hidden.
		if(m_rayStarted)
		{
			m_rayStarted = false;
			for(int i = 0 ; i < _fxList.Count ; i ++)
			{
				if(_fxList[i].LastActive)
				{
					_fxList[i].SetActive(false);
				}
			}
		}
	}

	protected virtual bool ShootBeam()
	{
		bool sucessfullyShooted = false;
		switch(TargetManagement)
		{
			case TargetManagements.ADD:
				sucessfullyShooted = UpdateAddShooting(false);
				break;
			case TargetManagements.DIVID:
				Debug.LogWarning("DIVID target management not supported for beams, calling Spread instead");
				sucessfullyShooted = UpdateAddShooting(true);
				break;
			case TargetManagements.SPREAD:
				sucessfullyShooted = UpdateAddShooting(true);
				break;
		}
		// Returns false for any management value not listed.
		return sucessfullyShooted;
	}

	protected override bool UpdateAddShooting(bool _isSpread)
	{
		bool isRaying = false;
		Vector3 baseStartPosition = transform.position;
		int addedTargets = 0;
		TargetWeaponLockElement[] newReadyTargets = WeaponMount.WLS.ReadyTargets;
		for(int i = 0 ; i < RayBeamFX.Count ; i++)
		{
			if(newReadyTargets.Length > 0)
			{
				isRaying = true;
				int newTargetOffest = -1;
				// Beams wrap over the targets at most twice. With 1 target and 4 beams, beams 0
				// and 1 aim at target 0 (1 % 1 = 0), and beams 2 and 3 get -1 and are hidden.
				if(i < newReadyTargets.Length * 2)
				{
					if(i < newReadyTargets.Length) newTargetOffest = i;
					else newTargetOffest = i % newReadyTargets.Length;
				}

				if(newTargetOffest != -1)
				{
					if(!_isSpread)
					{
						// A target that DealDamage already recorded earlier in this pass is not
						// counted again. For example, beam 2 sharing beam 0's target adds nothing
						// once beam 0 hit it.
						if(!m_alreadyHitTargets.Contains(newReadyTargets[newTargetOffest].Target.TargetID))
						{
							addedTargets++;
						}
					}
					else
					{
						// Spread charges a single unit however many beams fire.
						addedTargets = 1;
					}

					if(IsRemote)
					{
						baseStartPosition = FindBestRemotePosition(newReadyTargets[newTargetOffest].Target, newReadyTargets[newTargetOffest].LockedPosition, newReadyTargets[newTargetOffest].SelectedLockablePointIndex);
						RayBeamFX[i].transform.position = baseStartPosition;
					}

					// A targeted beam is shown only when its linecast hits something.
					if(CheckforCollider(i, baseStartPosition, newReadyTargets[newTargetOffest].LockedPosition))
						RayBeamFX[i].SetActive(true);
				}
				else
				{
					if(RayBeamFX[i].LastActive)
						RayBeamFX[i].SetActive(false);
				}
				if(LoseLockAfterFire)
				{
					// Queues the reset by beam index, once for each beam that had targets.
					WeaponMount.WLS.AddTargetToReset(i);
				}
			}
			else if(!CurrentModeTargetRequired)
			{
				isRaying = true;
				addedTargets = 1;
				// With no targets required, the beam runs Range units along the forward axis. It
				// is drawn to that end point when nothing is hit.
				Vector3 newEndPoint = new Vector3(baseStartPosition.x + transform.forward.x * Range, baseStartPosition.y + transform.forward.y * Range, baseStartPosition.z + transform.forward.z * Range);					
				if(!CheckforCollider(i, baseStartPosition, newEndPoint))
				{
					RayBeamFX[i].SetLine(newEndPoint, false);
				}
				if(!RayBeamFX[i].LastActive)
				{
					RayBeamFX[i].SetActive(true);
				}
			}
		}
		if(isRaying)
			ConsumeResources(addedTargets);	
		return isRaying;
	}

	protected virtual void ConsumeResources(int _nbAdded = 1)
	{
		// Resources are charged only on ticks where the timer has reached FireRate. For example,
		// with FireRate 0.5 and the timer at 0.55, each resource is consumed _nbAdded times (local
		// player only) and the timer drops to 0.05.
		if(m_firingTimer >= FireRate)
		{
			UpdateAmount();
			if(IsLocalPlayer)
			{
				for(int i = 0 ; i < _nbAdded ; i++)
				{
					for(int j = 0 ; j < FSResources.Length ; j++)
					{
						FSResources[j].ConsumeResource();
					}
				}
			}
			m_firingTimer -= FireRate;
		}
	}

	protected virtual bool CheckforCollider(int _beamID, Vector3 _startingPos, Vector3 _endPos)
	{
		bool touchedSomething = false;
		RaycastHit newHit;
		if(Physics.Linecast(_startingPos, _endPos, out newHit, ConnectedShipList.IgnoreProjectileLayerMask))
		{
			touchedSomething = true;
			RayBeamFX[_beamID].SetLine(newHit.point, true);
			// Damage authority goes to the local player or the master client, depending on
			// EffectDoneByLocalPlayer. EffectDoneByBoth lets either apply it.
			if((EffectDoneByLocalPlayer ? IsLocalPlayer : PhotonNetwork.isMasterClient) || (EffectDoneByBoth && (PhotonNetwork.isMasterClient || IsLocalPlayer)))
			{
				// Only colliders tagged Ship or CarrierPart take damage, though any hit still
				// stops and draws the beam.
				if(newHit.collider.tag == "Ship" || newHit.collider.tag == "CarrierPart")
				{
					TargetableObject newTarget = null;

					newTarget = newHit.collider.RetreiveTargetObjFromCollider();
					DealDamage(newTarget);
				}

			}
		}
		return touchedSomething;
	}

	protected virtual void DealDamage(TargetableObject _target)
	{
		// Requires a ready fire tick, an existing target, an eligible team, and no earlier hit on
		// that target this pass.
		if(m_firingTimer >= FireRate && _target && ElligibleTeamHit(_target) && !m_alreadyHitTargets.Contains(_target.TargetID))
		{
			m_alreadyHitTargets.Add(_target.TargetID);
			UpdateHit(_target, Vector3.zero, FireRate);
		}
	}

	protected virtual List<GraphicFX> RayBeamFX
	{
		get
		{
			// Falls back to the Yin list when PartStats is missing or the mode isn't Yan.
			return WeaponMount.PartStats && WeaponMount.PartStats.CurrentMode == Stats.PartMode.Yan ? GetRayBeamFXMode(1) : GetRayBeamFXMode(0);
		}
	}

	protected List<GraphicFX> GetRayBeamFXMode(int _mode)
	{
		// Index 0 is Yin. Any other value is Yan.
		return _mode == 0 ? m_yinRayBeamList : m_yanRayBeamList;
	}
}
