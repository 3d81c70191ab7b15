/*
 * Sums per-part stats into row 0 of m_info for the ship shown in the hangar, and keeps a snapshot
 * in m_originInfo to compare edits against. Init zeroes that row, copies the given ship's part IDs
 * and marks into m_displayedShip, then UpdateShipOverview adds each equipped part's stats, hands
 * the totals to the capacity managers, applies their bonuses or penalties and optionally takes the
 * snapshot. ChangePart and ChangeDisplayedMode rerun Init without taking a snapshot, so
 * IsStatBetter keeps comparing against the ship as first loaded. Awake must run before Init, since
 * Init uses the child components it finds.
 */
using UnityEngine;

public class ShipOverview : PartHolder
{
	private Hangar m_hangar;
	
	protected PartInfo m_originInfo;
	protected ShipInfo m_originalShip;
	protected ShipInfo m_displayedShip;

	private ShipCapacityManagers m_shipCapacityManagers;

	protected ShipSmallInfo m_smallInfo;
	protected ShipPreview m_shipPreview;
	
	private bool m_shipOverviewInitialized = false;
	private bool m_doneInit = false;

	private void Awake()
	{
		// The Hangar is expected on the great-grandparent, and the children are found by exact
		// name, so renaming or moving them in the hierarchy breaks these lookups.
		m_hangar = transform.parent.parent.parent.GetComponent<Hangar>();
		m_smallInfo = transform.Find("2SmallInfo").GetComponent<ShipSmallInfo>();
		m_shipCapacityManagers = transform.Find("3CapacityManagers").GetComponent<ShipCapacityManagers>();
		m_shipPreview = transform.Find("5ShipPreview").GetComponent<ShipPreview>();

		m_info = new PartInfo();
		m_originInfo = new PartInfo();
		m_displayedShip = new ShipInfo();

		// Together with the capacity managers' own flag, this lets Update latch IsDoneInit.
		m_shipOverviewInitialized = true;

		m_detailsPanel = transform.Find("4Details").GetComponent<PartDetailedStats>();
	}
	
	private void Start ()
	{
	}

	/// <summary>
	/// Passing false for _updateOriginInfo keeps the earlier snapshot as the comparison baseline.
	/// </summary>
	public void Init(ShipInfo _shipInfo, bool _updateOriginInfo = true) 
	{
		if(m_info == null)
		{
			Debug.Log("new info");
			m_info = new PartInfo();
		}

		if(m_displayedShip == null)
		{
			Debug.Log("new displayship");
			m_displayedShip = new ShipInfo();
		}

		// Row 0 is rebuilt by addition, so without zeroing it each Init would stack on the
		// previous totals.
		ResetStatsOverview();

		// When called from ChangePart or ChangeDisplayedMode, _shipInfo is m_displayedShip itself,
		// so this copies a ship onto itself.
		CopyShipInfo(_shipInfo);

		m_shipCapacityManagers.ResetManagers();
		UpdateShipOverview(_updateOriginInfo);

		if(m_shipPreview)
			StartCoroutine(m_shipPreview.RefreshShipPreview(_shipInfo.SpecieID, m_currentDisplayedMode, m_displayedShip.Parts));	

		transform.BroadcastMessage("InitPart", SendMessageOptions.DontRequireReceiver);
	}

	private void CopyShipInfo(ShipInfo _info)
	{
		m_displayedShip.Name = _info.Name;
		m_displayedShip.SpecieID = _info.SpecieID;

		// Bounded by the source's slot count, so m_displayedShip.Parts must have at least as many
		// entries.
		for(int _type=0; _type<_info.Parts.Length; _type++)
		{
			m_displayedShip.Parts[_type].ID = _info.Parts[_type].ID;
			m_displayedShip.Parts[_type].Mark = _info.Parts[_type].Mark;
		}
	}
	
	private void Update () 
	{
		// Once true, the flag is never rechecked.
		if(!m_doneInit)
			m_doneInit = (m_shipOverviewInitialized && m_shipCapacityManagers && m_shipCapacityManagers.CapacityManagerInitialized);
	}

	public void UpdateShipOverview(bool _updateOriginInfo = true)
	{
		PartInfo _part = null;
		int _partID = -1;
		int _partMark = 0;
		for(int _index=0; _index<m_displayedShip.Parts.Length; _index++)
		{
			_partID = m_displayedShip.Parts[_index].ID;
			// Marks are stored 1-based, but stat rows are 0-based: mark 1 reads row 0.
			_partMark = m_displayedShip.Parts[_index].Mark-1;
			// ID 0 marks an empty slot, whose button label is cleared.
			if(_partID != 0)
			{
				_part = StatsManager.GetPart(_partID);

				if(_part != null)
				{
					if(_updateOriginInfo)
						m_hangar.SetPartTypeButtonPartName(_index, _part.PartName);

					// _updateOverview is false so the per-part pass only sums stats; refining and
					// the capacity totals happen once below.
					UpdateShipOverview(_index, _part, _partMark, true, false);
				}
				else
					Debug.Log("Part "+_partID+" was not retreived from the database.");
			}
			else
				m_hangar.SetPartTypeButtonPartName(_index, string.Empty);
		}

		if(m_shipCapacityManagers)
			m_shipCapacityManagers.SetShipCapacities(m_info);

		// Bonuses are applied after SetShipCapacities because they read the managers' bonus flags
		// and values.
		UpdateCapacitiesBonus();

		if(_updateOriginInfo)
		{
			// The snapshot includes the bonuses but is taken before m_info is refined, so each
			// copy is refined on its own.
			m_info.CopyPartInfoStat(m_info, ref m_originInfo);
			m_originInfo.RefineStats();
		}
		
		m_info.RefineStats();
		m_shipCapacityManagers.UpdateLabels();
	}

	/// <summary>
	/// Writes the slot, then adds (or, when _add is false, subtracts) row _mark of the part's stats
	/// into row 0; a subtraction undoes an addition only if it uses the same part and mark.
	/// </summary>
	public void UpdateShipOverview(int _partType, PartInfo _partInfo, int _mark, bool _add = true, bool _updateOverview = true)
	{
		if(!_add)
		{
			m_displayedShip.Parts[_partType].ID = 0;
			m_displayedShip.Parts[_partType].Mark = 1;
		}
		else
		{
			m_displayedShip.Parts[_partType].ID = _partInfo.PartID;
			m_displayedShip.Parts[_partType].Mark = _mark+1;
		}

		// Each stat row has 38 entries; ResetStatsOverview clears the same count.
		for(int _index=0; _index<38; _index++)
		{
			m_info.PartStatsYin[0][_index] += _add ? _partInfo.PartStatsYin[_mark][_index] : (_partInfo.PartStatsYin[_mark][_index])*-1;
			m_info.PartStatsYan[0][_index] += _add ? _partInfo.PartStatsYan[_mark][_index] : (_partInfo.PartStatsYan[_mark][_index])*-1;
		}

		if(m_shipCapacityManagers && _updateOverview)
			UpdateCapacityManagers(_partInfo, _mark, _add);

		if(_updateOverview)
		{
			m_info.RefineStats();
			transform.BroadcastMessage("InitPart", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Does nothing if the slot already holds this part at this mark; otherwise it rebuilds every
	/// total through Init instead of subtracting the old part, and keeps the snapshot.
	/// </summary>
	public void ChangePart(int _partType, PartInfo _partInfo, int _mark)
	{
		int _equipedPartID = m_displayedShip.Parts[_partType].ID;
		int _equipedPartMark = m_displayedShip.Parts[_partType].Mark-1;

		if(_equipedPartID !=  _partInfo.PartID || _equipedPartMark != _mark)
		{
			m_displayedShip.Parts[_partType].ID = _partInfo.PartID;
			m_displayedShip.Parts[_partType].Mark = _mark+1;

			Init(m_displayedShip, false);
		}
	}

	public void ChangeFocusedPartType(int _partTypeIndex)
	{
		m_shipPreview.ChangeFocusedPartType(_partTypeIndex);
	}

	/// <summary>
	/// For weight, only the -1 flag has an effect, shrinking stat 18 by the overweight ratio. For
	/// example, weight 120 against a limit of 100 is 20% over, giving 20*20*0.07 = 28 points plus
	/// DefaultHandlingPenality; percentLeft is 1 minus that total over 100.
	/// </summary>
	public void UpdateCapacitiesBonus()
	{
		float[][] _stats = null;
		
		int _weightBonus = m_shipCapacityManagers.WeightBonus;

		if(_weightBonus == 1)
		{
		}
		else if(_weightBonus == -1)
		{
			float _curWeight, _overWeight;
			float _allowedOverWeightPercent;
			float _percentLeft;

			for(int _index=0; _index<2; _index++)
			{
				_stats = (_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan);
				_curWeight = _stats[0][0];
				_overWeight = _curWeight-_stats[0][1];
				_allowedOverWeightPercent = StatsModifier.DefaultHandlingPenality + ((100*(_overWeight/_stats[0][1]))*(100*(_overWeight/_stats[0][1]))*0.07f);
				// The clamp at zero keeps stat 18 from changing sign under heavy overload.
				_percentLeft = Mathf.Max(0f, 1-(_allowedOverWeightPercent/100));

				if(!float.IsInfinity(_percentLeft))
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][18] *= _percentLeft;
				else
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][18] = 0;
			}
		}

		float _value = m_shipCapacityManagers.PowerBonusValue;
		if(m_shipCapacityManagers.PowerBonus == 1)
		{
			for(int _index=0; _index<2; _index++)
				(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][6] += _value*0.5f;
		}
		else if(m_shipCapacityManagers.PowerBonus == -1)
		{
			float _maxPower, _overPower;
			float _allowedOverPowerPercent;
			float _percentLeft;

			for(int _index=0; _index<2; _index++)
			{
				_stats = (_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan);
				_maxPower = _stats[0][3];
				_overPower = -_value;
				// If _maxPower is 0 and the overload is nonzero, the ratio is infinite,
				// percentLeft becomes -infinity, and the else branch zeroes stats 20 and 21.
				_allowedOverPowerPercent = StatsModifier.DefaultSpeedPenality + ((100*(_overPower/_maxPower))*(100*(_overPower/_maxPower))*0.07f);
				_percentLeft = 1-(_allowedOverPowerPercent/100);

				if(!float.IsInfinity(_percentLeft))
				{	
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][20] *= _percentLeft;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][21] *= _percentLeft;
				}
				else
				{
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][20] = 0;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][21] = 0;
				}
			}
		}
		
		_value = m_shipCapacityManagers.HeatBonusValue;
		if(m_shipCapacityManagers.HeatBonus == 1)
		{
			for(int _index=0; _index<2; _index++)
				(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][8] += _value*0.5f;
		}
		else if(m_shipCapacityManagers.HeatBonus == -1)
		{
			float _maxOverHeat;
			float _overHeat;
			float _allowedOverHeatPercent;
			float _percentLeft;

			for(int _index=0; _index<2; _index++)
			{
				_stats = (_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan);
				_maxOverHeat = _stats[0][5];
				_overHeat = -_value;
				// Uses the same quadratic penalty as power, with stat 5 as the base; it scales
				// stats 9, 24 and 13, and zeroes them when the ratio is infinite.
				_allowedOverHeatPercent = StatsModifier.DefaultHeatPenality + ((100*(_overHeat/_maxOverHeat))*(100*(_overHeat/_maxOverHeat))*0.07f);
				_percentLeft = 1-(_allowedOverHeatPercent/100);

				if(!float.IsInfinity(_percentLeft))
				{
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][9] *= _percentLeft;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][24] *= _percentLeft;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][13] *= _percentLeft;
				}
				else
				{
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][9] = 0;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][24] = 0;
					(_index == 0 ? m_info.PartStatsYin : m_info.PartStatsYan)[0][13] = 0;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the managers from scratch for every slot. An empty slot's ID 0 is passed to
	/// GetPart, and a null result clears that slot's button label.
	/// </summary>
	private void UpdateCapacityManagers()
	{
		m_shipCapacityManagers.ResetManagers();

		PartInfo _part = null;
		int _partMark =-1;
		for(int _index=0; _index<m_displayedShip.Parts.Length; _index++)
		{
			_partMark = m_displayedShip.Parts[_index].Mark-1;
			_part = StatsManager.GetPart(m_displayedShip.Parts[_index].ID);

			if(_part != null)
			{
				UpdateCapacityManagers(_part, _partMark, true);
				m_hangar.SetPartTypeButtonPartName(_index, _part.PartName);
			}
			else
				m_hangar.SetPartTypeButtonPartName(_index, string.Empty);
		}
	}

	private void UpdateCapacityManagers(PartInfo _partInfo, int _mark, bool _add = true)
	{
		m_shipCapacityManagers.UpdateCapacityManagers(_partInfo, _mark, _add);
	}
	
	/// <summary>
	/// Clears only row 0, the summed row; other mark rows are left as they are.
	/// </summary>
	private void ResetStatsOverview()
	{
		for(int _index=0; _index<38; _index++)
		{
			m_info.PartStatsYin[0][_index] = 0;
			m_info.PartStatsYan[0][_index] = 0;
		}
	}
	
	public void ShowPreview(bool _show)
	{
		m_shipPreview.ShowPreview(_show);
	}

	public override void ChangeDisplayedMode()
	{
		// Toggles between modes 0 and 1, then reruns Init so the preview redraws in the new mode
		// while the snapshot is kept.
		m_currentDisplayedMode = m_currentDisplayedMode == 0 ? 1 : 0;
		Init(m_displayedShip, false);
	}

	public ShipInfo.PartID_Mark GetEquipedPart(int _partTypeIndex)
	{
		// Falls back to a default PartID_Mark only when no displayed ship exists; an out-of-range
		// index still throws.
		return m_displayedShip != null ? m_displayedShip.Parts[_partTypeIndex] : new ShipInfo.PartID_Mark();
	}

	public bool IsDoneInit { get { return m_doneInit; } }

	/// <summary>
	/// Returns 2 if the current value is higher than the snapshot, 1 if lower and 0 if equal. Mode
	/// 0 reads Yin stats and any other mode reads Yan.
	/// </summary>
	public int IsStatBetter(int _markIndex, int _mode, int _stat)
	{
		float _oldStat = _mode == 0 ? m_originInfo.PartStatsYin[_markIndex][_stat] : m_originInfo.PartStatsYan[_markIndex][_stat];
		float _newStat = _mode == 0 ? m_info.PartStatsYin[_markIndex][_stat] : m_info.PartStatsYan[_markIndex][_stat];

		if(_newStat > _oldStat)
			return 2;
		else if(_newStat < _oldStat)
			return 1;

		return 0;
	}
}
