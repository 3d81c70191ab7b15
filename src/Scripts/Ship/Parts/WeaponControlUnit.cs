/*
 * Picks the target for special (projectile) weapons. It caches enemy carrier parts, ships and misc
 * targets from ConnectedShipList. From these it chooses the one whose screen position is nearest
 * the aiming area's centre, among targets that are targetable, not hidden, within radar range and
 * inside the HUD aiming zone. The focused target gets a special indicator and is shown on the HUD,
 * and for the local player focus is dropped each frame once the target is lost. The cached list is
 * rebuilt only after SetAvailableTargetsHasChanged(true), and LateInit must run before any aiming
 * call because it fetches the aiming area and centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponControlUnit : ShipPart
{
	protected const float AIM_DEFAULT_SIZE = 22.54f;
	/// <summary>
	/// Reused buffer, so rebuilding the target list does not allocate a new list each time.
	/// </summary>
	protected List<TargetableObject> Temp = new List<TargetableObject>();

	/// <summary>
	/// Screen point used for every closeness test, with x at 0 and y at the aiming area's height,
	/// set in LateInit.
	/// </summary>
	Vector2 m_centerTargetArea;
	/// <summary>
	/// Starts true, so the first UpdateSpecialTarget builds m_eligibleTargets before looping over
	/// it.
	/// </summary>
	private bool m_availableTargetsHasChanged = true;
	private TargetableObject[] m_eligibleTargets;

	protected TargetableObject m_focusedTarget;
	private AimingArea m_aimingArea;

	public WeaponControlUnit()
	{
	}

	public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
	{
		base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);
	}

	protected override void LateInit()
	{
		base.LateInit();
		if (m_aimingArea == null)
		{
			m_aimingArea = Global.HudCamera.Hud.AimingArea;
		}
		m_centerTargetArea = new Vector2(0, m_aimingArea.transform.position.y);
		ConnectedShipList.AddNewTargetNotify(this);
	}

	protected void Update()
	{
		base.Update();
		if(IsLocalPlayer && m_focusedTarget)
		{
			// Drops focus between UpdateSpecialTarget calls as soon as the target leaves radar
			// range, becomes untargetable or is destroyed.
			if(m_focusedTarget.DistanceWithPlayer > m_ownerShip.MaxRadarRange || m_focusedTarget.UnTargetable || m_focusedTarget.IsTargetDestroyed)
				UnFocusTarget();
		}


	}


	protected void UpdateTargetList()
	{
		// Rebuilds only when flagged, and the order carrier parts, ships, misc decides which
		// target wins a tie below.
		if(m_availableTargetsHasChanged)
		{
			m_availableTargetsHasChanged = false;
			Temp.Clear();
			Temp.AddRange(ConnectedShipList.GetEnemyTargetableCarrierPartsNoTurrets(m_ownerShip.TargetObj.TargetID));
			Temp.AddRange(ConnectedShipList.GetEnemyTargetableShips(m_ownerShip.TargetObj.TargetID));
			Temp.AddRange(ConnectedShipList.GetEnemyTargetableMisc(m_ownerShip.TargetObj.TargetID));
			m_eligibleTargets = Temp.ToArray();
		}
	}

	/// <summary>
	/// Update the game object that should be targeted by special weapons (projectiles).
	/// </summary>
	public void UpdateSpecialTarget()
	{
		UpdateTargetList();
		TargetableObject closestTargetToCenter = null;

		for(int i = 0 ; i < m_eligibleTargets.Length ; i++)
		{
			if(!m_eligibleTargets[i].UnTargetable && !m_eligibleTargets[i].Hidden && m_eligibleTargets[i].DistanceWithPlayer <= m_ownerShip.MaxRadarRange
				&& InAimingZone(m_eligibleTargets[i], m_eligibleTargets[i].SelectedLockablePointIndex))
			{
				// The strict comparison in CloserToCenter keeps the earlier target on a tie, so of
				// two targets both 10 units from centre, the first found stays chosen.
				if(closestTargetToCenter == null || CloserToCenter(m_eligibleTargets[i].CoordsOnScreen, closestTargetToCenter.CoordsOnScreen))
				{
					closestTargetToCenter = m_eligibleTargets[i];
				}
			}
		}
		if(closestTargetToCenter != m_focusedTarget)
		{
			// Clears the old target's indicator and the HUD first, so if nothing qualified the
			// focus stays null and the HUD stays cleared.
			UnFocusTarget();
			m_focusedTarget = closestTargetToCenter;
			if(m_focusedTarget)
			{
				m_focusedTarget.SetSpecialIndicator(true); 
				Global.HudCamera.Hud.ChangeFocusTargetDisplay(m_focusedTarget);
			}
		}
	}

	/// <summary>
	/// Release the target if any focused. For special weapons (projectiles).
	/// </summary>
	public void UnFocusTarget()
	{
		if(m_focusedTarget)
		{
			m_focusedTarget.SetSpecialIndicator(false);
		}
		m_focusedTarget = null;
		Global.HudCamera.Hud.ChangeFocusTargetDisplay(null);
	}

	public void UpdateAimingZoneSize()
	{
		// The zone width follows the owner's TargetingWidth stat, so it must be called again after
		// that stat changes.
		Global.HudCamera.Hud.ChangeAimingAreaZoneSize(m_ownerStats.TargetingWidth);
	}

	public void SetAvailableTargetsHasChanged(bool _changed)
	{
		m_availableTargetsHasChanged = _changed;
	}

	/// <summary>
	/// Compares target1 to target2 by their closeness to the centre of the aiming area.
	/// </summary>
	/// <returns>The sort.</returns>
	/// <param name="_target1">_target 1.</param>
	/// <param name="_target2">_target 2.</param>
	public int CenterSort(TargetWeaponLockElement _target1, TargetWeaponLockElement _target2)
	{
		float a = float.PositiveInfinity;
		float b = float.PositiveInfinity;
		// A missing target counts as infinitely far, so it sorts after every real target.
		if(_target1.Target != null)
			a = (m_centerTargetArea - new Vector2(_target1.CoordsOnScreen.x, _target1.CoordsOnScreen.y)).sqrMagnitude;
		if(_target2.Target != null)
			b = (m_centerTargetArea - new Vector2(_target2.CoordsOnScreen.x, _target2.CoordsOnScreen.y)).sqrMagnitude;
		return a.CompareTo(b);		
	}

	/// <summary>
	/// Determines whether the first target is closer to center than the second one.
	/// </summary>
	/// <returns><c>true</c> if this instance is closer to center the specified _target1Pos _target2Pos; otherwise, <c>false</c>.</returns>
	/// <param name="_target1Pos">_target 1 position.</param>
	/// <param name="_target2Pos">_target 2 position.</param>
	public bool CloserToCenter(Vector2 _target1Pos, Vector2 _target2Pos)
	{
		float a = (m_centerTargetArea - new Vector2(_target1Pos.x, _target1Pos.y)).sqrMagnitude;
		float b = (m_centerTargetArea - new Vector2(_target2Pos.x, _target2Pos.y)).sqrMagnitude;
		return a < b;
	}

	public bool InAimingZone(TargetableObject _to, int _index)
	{
		// Only the given lockable point is tested, so a target counts as in the zone by that one
		// point alone.
		return m_aimingArea.InAimingArea(_to.AllCoordsOnScreen[_index]);
	}

	[RPC]
	private void SetPlayerWCU(PhotonPlayer _player, int _playerID, int _shipID, int _mark)
	{
		this.name = "WCU " + _playerID;
		m_nature = Part.PartTypeIDs.WEAPON_CONTROL_UNIT;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}

	public Vector3 CenterScreen
	{
		get
		{
			// Converts the Vector2 centre to a Vector3 with z at 0.
			return m_centerTargetArea;
		}
	}

}
