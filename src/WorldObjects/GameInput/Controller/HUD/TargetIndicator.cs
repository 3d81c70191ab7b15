/*
 * Adds distance, name and shield read-outs to the radar blip. Each read-out may exist on the
 * normal indicator, the special indicator or both, so the setters write to every one that is
 * present. Awake looks these up inside the indicators that the base Awake has found. The numeric
 * shield labels follow the global debug-health toggle, and UpdateShield hides the distance unless
 * the target is special or no farther than 300.
 */
using UnityEngine;

public class TargetIndicator : RadarIndicator
{
	protected UILabel m_normalDistanceIndicator;
	protected UILabel m_specialDistanceIndicator;
	protected int m_distance;

	protected UILabel m_normalNameIndicator;
	protected UILabel m_specialNameIndicator;

	protected UISlider m_normalShieldIndicator;
	protected UISlider m_specialShieldIndicator;
	protected float m_shieldLevel;
	protected UILabel m_normalShieldText;
	protected UILabel m_specialShieldText;

	private bool m_toggleDebugHealth;

	public string Name
	{
		get
		{
			// Reads back from the normal label, and gives an empty string when that label is
			// absent.
			return (!m_normalNameIndicator) ? string.Empty : m_normalNameIndicator.text;
		}
		set
		{
			if (m_normalNameIndicator)
			{
				m_normalNameIndicator.text = value;
			}
			if (m_specialNameIndicator)
			{
				m_specialNameIndicator.text = value;
			}
		}
	}

	public float Shield => m_shieldLevel;

	public int Distance
	{
		get
		{
			// Parses the label text rather than returning m_distance; the text is whatever the
			// setter last wrote.
			return m_normalDistanceIndicator ? int.Parse(m_normalDistanceIndicator.text) : 0;
		}
		set
		{
			// Kept so that UpdateShield can decide whether the distance is visible.
			m_distance = value;
			if (m_normalDistanceIndicator)
			{
				m_normalDistanceIndicator.text = value.ToString();
			}
			if (m_specialDistanceIndicator)
			{
				m_specialDistanceIndicator.text = value.ToString();
			}
		}
	}

	protected override void Awake()
	{
		// Must run first, because it finds the normal and special indicators that the lookups
		// below search.
		base.Awake();
		Transform transform = m_normalIndicator.transform.Find("Distance");
		if (transform)
		{
			m_normalDistanceIndicator = transform.GetComponent<UILabel>();
		}
		transform = m_normalIndicator.transform.Find("Name");
		if (transform)
		{
			m_normalNameIndicator = transform.GetComponent<UILabel>();
		}
		transform = m_normalIndicator.transform.Find("ShieldBar");
		if (transform)
		{
			m_normalShieldIndicator = transform.GetComponent<UISlider>();
		}
		transform = m_normalIndicator.transform.Find("Shield");
		if (transform)
		{
			m_normalShieldText = transform.GetComponent<UILabel>();
			// Starts hidden; Update then sets it from the debug toggle.
			m_normalShieldText.alpha = 0f;
		}
		if (m_specialIndicator != null)
		{
			transform = m_specialIndicator.transform.Find("Distance");
			if (transform)
			{
				m_specialDistanceIndicator = transform.GetComponent<UILabel>();
			}
			transform = m_specialIndicator.transform.Find("Name");
			if (transform)
			{
				m_specialNameIndicator = transform.GetComponent<UILabel>();
			}
			transform = m_specialIndicator.transform.Find("ShieldBar");
			if (transform)
			{
				m_specialShieldIndicator = transform.GetComponent<UISlider>();
			}
			transform = m_specialIndicator.transform.Find("Shield");
			if (transform)
			{
				m_specialShieldText = transform.GetComponent<UILabel>();
				m_specialShieldText.alpha = 0f;
			}
		}
	}

	protected void Update()
	{
		// Keeps the base flicker alpha, then sets the alpha of the shield number labels from the
		// debug toggle converted with ToInt.
		base.Update();
		if (m_normalShieldText != null)
		{
			m_normalShieldText.alpha = Global.ToggleDebugHealthIndicators.ToInt();
		}
		if (m_specialShieldText != null)
		{
			m_specialShieldText.alpha = Global.ToggleDebugHealthIndicators.ToInt();
		}
	}

	public void UpdateShield(float _currentValue, float _maxValue)
	{
		m_shieldLevel = _currentValue;
		if (m_normalShieldText)
		{
			m_normalShieldText.text = ((int)_currentValue).ToString();
		}
		if (m_specialShieldText)
		{
			// Copies the normal label's text, so this depends on the normal shield label being
			// present.
			m_specialShieldText.text = m_normalShieldText.text;
		}
		// Example: 30 of 120 fills both sliders to 0.25; a maximum of zero or less gives an empty
		// bar.
		float shieldRatio = ((_maxValue > 0f) ? (_currentValue / _maxValue) : 0f);
		if (m_normalShieldIndicator)
		{
			m_normalShieldIndicator.sliderValue = shieldRatio;
		}
		if (m_specialShieldIndicator)
		{
			m_specialShieldIndicator.sliderValue = shieldRatio;
		}
		// Uses the value last set through Distance. The special distance label is changed only
		// when a special shield slider exists.
		if (m_isSpecialTarget || m_distance <= 300)
		{
			m_normalDistanceIndicator.alpha = 1f;
			if (m_specialShieldIndicator)
			{
				m_specialDistanceIndicator.alpha = 1f;
			}
		}
		else
		{
			m_normalDistanceIndicator.alpha = 0f;
			if (m_specialShieldIndicator)
			{
				m_specialDistanceIndicator.alpha = 0f;
			}
		}
	}

	public override void ShowSpecialIndicator(bool _active)
	{
		base.ShowSpecialIndicator(_active);
	}
}
