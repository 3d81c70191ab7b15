/// <summary>
/// Wraps three capacity managers for a ship's weight, power and heat, found as children named
/// Weight, Power and Heat and tagged with their resource in Awake, which then sets
/// CapacityManagerInitialized. Each PartStatsYin row holds value pairs passed to the managers as
/// (max, min): indices 1 and 0 for weight, 3 and 2 for power, 5 and 4 for heat. SetShipCapacities
/// loads these from row 0. UpdateCapacityManagers adds a part's row for the given mark, or
/// subtracts it by negating both values when _add is false. Getters and UpdateLabels forward to the
/// managers, and ResetManagers skips any missing manager.
/// </summary>
public class ShipCapacityManagers : PartHolderPart
{
	#region Member Variables

	private	CapacityManager		m_weigthManager;
	private	CapacityManager		m_powerManager;
	private CapacityManager		m_heatManager;

	public bool					CapacityManagerInitialized = false;

	#endregion

	#region Getters / Setters

	public int WeightBonus { get { return m_weigthManager.Bonus; } }
	public float WeightBonusValue { get { return m_weigthManager.CapacityDifference; } }
	public int PowerBonus { get { return m_powerManager.Bonus; } }
	public float PowerBonusValue { get { return m_powerManager.CapacityDifference; } }
	public int HeatBonus { get { return m_heatManager.Bonus; } }
	public float HeatBonusValue { get { return m_heatManager.CapacityDifference; } }



	#endregion

	#region Monobehaviour Functions

	void Awake()
	{
		base.Awake();

		m_weigthManager = transform.Find("Weight").GetComponent<CapacityManager>();
		m_weigthManager.CurrentResource = CapacityManager.ShipResources.WEIGTH;

		m_powerManager = transform.Find("Power").GetComponent<CapacityManager>();
		m_powerManager.CurrentResource = CapacityManager.ShipResources.POWER;

		m_heatManager = transform.Find("Heat").GetComponent<CapacityManager>();
		m_heatManager.CurrentResource = CapacityManager.ShipResources.HEAT;

		CapacityManagerInitialized = true;
	}

	void Start()
	{

	}

	void Update()
	{
	
	}

	#endregion

	#region Capacity Managing Functions

	public void SetShipCapacities(PartInfo _info)
	{
		float max = _info.PartStatsYin[0][1];
		float min = _info.PartStatsYin[0][0];

		m_weigthManager.SetValues(max, min);

		max = _info.PartStatsYin[0][3];
		min = _info.PartStatsYin[0][2];

		m_powerManager.SetValues(max, min);

		max = _info.PartStatsYin[0][5];
		min = _info.PartStatsYin[0][4];

		m_heatManager.SetValues(max, min);
	}

	public void UpdateCapacityManagers(PartInfo _partInfo, int _mark, bool _add = true)
	{
		float max = _add ? _partInfo.PartStatsYin[_mark][1] : _partInfo.PartStatsYin[_mark][1] * -1;
		float min = _add ? _partInfo.PartStatsYin[_mark][0] : _partInfo.PartStatsYin[_mark][0] * -1;

		m_weigthManager.UpdateValues(max, min);

		max = _add ? _partInfo.PartStatsYin[_mark][3] : _partInfo.PartStatsYin[_mark][3] * -1;
		min = _add ? _partInfo.PartStatsYin[_mark][2] : _partInfo.PartStatsYin[_mark][2] * -1;

		m_powerManager.UpdateValues(max, min);

		max = _add ? _partInfo.PartStatsYin[_mark][5] : _partInfo.PartStatsYin[_mark][5] * -1;
		min = _add ? _partInfo.PartStatsYin[_mark][4] : _partInfo.PartStatsYin[_mark][4] * -1;

		m_heatManager.UpdateValues(max, min);
	}

	public void ResetManagers()
	{
		if(m_weigthManager)
			m_weigthManager.ResetValues();
		if(m_powerManager)
			m_powerManager.ResetValues();
		if(m_heatManager)
			m_heatManager.ResetValues();
	}

	public void UpdateLabels()
	{
		m_weigthManager.UpdateLabels();
		m_powerManager.UpdateLabels();
		m_heatManager.UpdateLabels();
	}

	#endregion

}
