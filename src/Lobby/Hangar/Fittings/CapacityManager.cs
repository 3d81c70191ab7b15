/*
 * Shows one ship resource (weight, power or heat) in the hangar fitting screen as a
 * capacity-versus-consumption gauge, with a label, bars, a limit marker and bonus or penalty
 * icons. SetValues replaces the totals and UpdateValues adds to them. Both go through
 * UpdateManager, which stores the totals, sets Bonus, then refreshes the label and bars. Awake
 * must run first, since it resolves the child widgets, the parent-of-parent ShipOverview and the
 * bar scale.
 */
using UnityEngine;

public class CapacityManager : MonoBehaviour
{
	/// <summary>
	/// The numeric values double as stat indices in UpdateLabels: consumption reads the resource's
	/// own value and capacity reads that value plus one, so POWER uses stats 2 and 3.
	/// </summary>
	public enum ShipResources
	{
		WEIGTH = 0,
		POWER = 2,
		HEAT = 4,
		COUNT = 5
	}

	public ShipResources CurrentResource;

	/// <summary>
	/// Set on each update: 1 when the bonus condition holds, 0 when capacity covers consumption
	/// without it, -1 when consumption exceeds capacity.
	/// </summary>
	public int Bonus;

	/// <summary>
	/// Capacity minus consumption; UpdateBars shows the over bar only when this is zero or
	/// negative.
	/// </summary>
	public float CapacityDifference;

	private UILabel m_consumptionText;

	private UISlider m_capacityBar;

	private UISlider m_consumptionBar;

	private UISlider m_overBar;

	private Transform m_limitIndicator;

	private Vector3 m_limitIndicatorPos;

	private Transform m_bonusIcon;

	private Transform m_malusIcon;

	private float m_capacity;

	private float m_consumption;

	/// <summary>
	/// Fixed in Awake as 1 / MAX_BAR_VALUE, so changing MAX_BAR_VALUE afterwards does not rescale
	/// the bars; a total of 5000 fills about half a bar.
	/// </summary>
	private float m_multiplier;

	private ShipOverview m_shipOverview;

	private string[] m_toolTipTitle = new string[3]
	{
		"[EDEDED]Weight",
		"[04C3F2]Power",
		"[F4BC3A]Heat"
	};

	private string[] m_toolTipText = new string[3]
	{
		"When Structural Capacity is at least 10% greater than the gunship's Weight, the Ammo Capacity of every weapons is increased.\nWhen the total Weight is greater than the Structural Capacity, there is a penalty on Handling.",
		"When Power Capacity is greater than the gunship's Power Consumption, the gunship's Shield is increased.\nWhen the total Power Consumption is greater than the Power Capacity, there is a penalty on Speed.",
		"When Heat Capacity is greater than the gunship's Heat, the gunship's Energy is increased.\nWhen the total Heat is greater than the Heat Capacity, there is a penalty on Energy Recharge Rate, Ability Cooldown and Ignition Resistance."
	};

	public float MAX_BAR_VALUE = 9999f;

	public float Capacity
	{
		get
		{
			return m_capacity;
		}
	}

	public float Consumption
	{
		get
		{
			return m_consumption;
		}
	}

	private void Awake()
	{
		m_multiplier = 1f / MAX_BAR_VALUE;
		m_consumptionText = base.transform.Find("ConsumptionText").GetComponent<UILabel>();
		m_capacityBar = base.transform.Find("Bars/Capacity").GetComponent<UISlider>();
		m_consumptionBar = base.transform.Find("Bars/Consumption").GetComponent<UISlider>();
		m_overBar = base.transform.Find("Bars/Over").GetComponent<UISlider>();
		m_limitIndicator = base.transform.Find("Bars/Limit");
		m_limitIndicatorPos = m_limitIndicator.transform.localPosition;
		m_bonusIcon = base.transform.Find("BonusIcon");
		m_malusIcon = base.transform.Find("MalusIcon");
		m_bonusIcon.gameObject.SetActive(false);
		m_malusIcon.gameObject.SetActive(false);
		m_shipOverview = base.transform.parent.parent.GetComponent<ShipOverview>();
	}

	private void UpdateManager(float _capacity, float _consumption)
	{
		m_bonusIcon.gameObject.SetActive(false);
		m_malusIcon.gameObject.SetActive(false);
		m_capacity = _capacity;
		m_consumption = _consumption;
		CapacityDifference = m_capacity - m_consumption;
		float capacityValue = 0f;
		float consumptionValue = 0f;
		float overValue = 0f;
		// When consumption fits, each bar shows its own fraction; otherwise the capacity and
		// consumption bars stop at the capacity fraction and the over bar carries the full
		// consumption fraction.
		if (m_capacity >= m_consumption)
		{
			Bonus = 0;
			if (UpdateBonus())
			{
				Bonus = 1;
				m_bonusIcon.gameObject.SetActive(true);
			}
			capacityValue = m_capacity * m_multiplier;
			consumptionValue = m_consumption * m_multiplier;
		}
		else
		{
			Bonus = -1;
			capacityValue = (consumptionValue = m_capacity * m_multiplier);
			overValue = m_consumption * m_multiplier;
			m_malusIcon.gameObject.SetActive(true);
		}
		UpdateLabels();
		UpdateBars(consumptionValue, overValue, capacityValue);
	}

	private bool UpdateBonus()
	{
		if (CurrentResource == ShipResources.WEIGTH)
		{
			// Weight needs capacity at least 10% above consumption, so 110 against 100 qualifies.
			// With zero consumption, positive capacity divides to infinity and qualifies, while
			// zero capacity gives NaN and does not.
			if (m_capacity / m_consumption >= 1.1f)
			{
				return true;
			}
		}
		else if (m_capacity > m_consumption)
		{
			return true;
		}
		return false;
	}

	private void UpdateBars(float _consumptionValue, float _overValue, float _capacityValue)
	{
		m_capacityBar.sliderValue = _capacityValue;
		m_consumptionBar.sliderValue = _consumptionValue;
		// Places the limit marker at the capacity fraction of the bar's full width, so 0.5 on a
		// 200-unit bar puts it at x = 100.
		m_limitIndicatorPos.x = m_capacityBar.fullSize.x * _capacityValue;
		m_limitIndicator.transform.localPosition = m_limitIndicatorPos;
		m_overBar.sliderValue = ((!(CapacityDifference > 0f)) ? _overValue : 0f);
	}

	public void UpdateLabels()
	{
		int consumptionColor = m_shipOverview.IsStatBetter(0, m_shipOverview.CurrentDisplayedMode, (int)CurrentResource);
		// Maps the consumption result 0 to 0, 1 to 2 and anything else to 1, while the capacity
		// result is used as returned.
		consumptionColor = ((consumptionColor != 0) ? ((consumptionColor != 1) ? 1 : 2) : 0);
		int capacityColor = m_shipOverview.IsStatBetter(0, m_shipOverview.CurrentDisplayedMode, (int)(CurrentResource + 1));
		m_consumptionText.text = m_shipOverview.STATS_COLOR[consumptionColor] + m_consumption + "[FFFFFF]/" + m_shipOverview.STATS_COLOR[capacityColor] + m_capacity;
	}

	public void ResetValues()
	{
		Bonus = 0;
		CapacityDifference = 0f;
		m_consumptionText.text = "0/0";
		m_capacity = 0f;
		m_consumption = 0f;
		m_capacityBar.sliderValue = 0f;
		m_consumptionBar.sliderValue = 0f;
		m_overBar.sliderValue = 0f;
		m_overBar.transform.localPosition = Vector3.zero;
		m_limitIndicator.localPosition = Vector3.zero;
	}

	public void UpdateValues(float _capacity, float _consumption)
	{
		// Adds to the running totals, so repeated calls accumulate until ResetValues or SetValues.
		UpdateManager(m_capacity + _capacity, m_consumption + _consumption);
	}

	public void SetValues(float _capacity, float _consumption)
	{
		UpdateManager(_capacity, _consumption);
	}

	private void ShowToolTip()
	{
		int toolTipIndex = 0;
		if (CurrentResource == ShipResources.POWER)
		{
			toolTipIndex = 1;
		}
		else if (CurrentResource == ShipResources.HEAT)
		{
			toolTipIndex = 2;
		}
		UICapacityToolTip.ShowText(m_toolTipText[toolTipIndex], m_toolTipTitle[toolTipIndex] + "   [9FC690]Bonus[FFFFFF]/[D66B69]Penalties");
	}

	private void HideToolTip()
	{
		UICapacityToolTip.ShowText(string.Empty);
	}
}
