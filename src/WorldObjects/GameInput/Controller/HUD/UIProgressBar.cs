/*
 * A bar built on an NGUI slider, filled from a fraction or from a current/maximum pair, with an
 * optional marker that shows how much was just lost and then fades. Awake caches the slider, the
 * sprites and an optional debug label, then sets m_initialized; both UpdateProgress overloads
 * ignore calls made before that. ShowMissingBar records the earlier value and places the marker at
 * the slider's current end, so it goes before the UpdateProgress that lowers the bar. SetMaxValue
 * widens the sprites in proportion to the maximum.
 */
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	private const float SHOW_MISSING_BAR_TIME = 2f;

	/// <summary>
	/// SetMaxValue maps a maximum within the ValueLimit range to an X scale within the XScaleLimit
	/// range.
	/// </summary>
	public Vector2 XScaleLimit;
	public Vector2 ValueLimit;

	protected bool m_initialized;

	protected bool m_tooSoonColor;

	protected Color m_barColor;

	private UISlider m_bar;

	private UISprite m_barBackground;

	private UISprite m_barForeground;

	private UISprite m_missingIndicator;

	private UILabel m_lblDebugValue;

	/// <summary>
	/// Must be set before Awake, since only then is the "MissingIndicator" child looked up.
	/// </summary>
	public bool UseMissingBar;

	private float m_missingValue;

	private float m_showMissingIndicatorTimer;

	public Color BarColor
	{
		set
		{
			m_barColor = value;
			if (m_barForeground)
			{
				m_barForeground.color = value;
			}
			else
			{
				// The sprites are found in Awake, so a color set earlier is applied again in
				// Start.
				m_tooSoonColor = true;
			}
			if (m_barBackground)
			{
				m_barBackground.color = value;
			}
			else
			{
				m_tooSoonColor = true;
			}
		}
	}

	/// <summary>
	/// Reads 1 until Awake has found the slider.
	/// </summary>
	public float CurrentValue => m_bar ? m_bar.sliderValue : 1f;

	protected virtual void Awake()
	{
		m_bar = base.transform.Find("Bar").GetComponent<UISlider>();
		m_barForeground = m_bar.transform.Find("Foreground").GetComponent<UISprite>();
		m_barBackground = m_bar.transform.Find("Background").GetComponent<UISprite>();
		Transform transform = base.transform.Find("DebugValue");
		if (transform)
		{
			m_lblDebugValue = transform.GetComponent<UILabel>();
			NGUITools.SetActive(m_lblDebugValue.gameObject, state: false);
		}
		if (UseMissingBar)
		{
			m_missingIndicator = base.transform.Find("MissingIndicator").GetComponent<UISprite>();
			m_missingIndicator.alpha = 0f;
		}
		m_initialized = true;
	}

	protected virtual void Start()
	{
		if (m_tooSoonColor)
		{
			m_barForeground.color = m_barColor;
		}
		if (m_barBackground && m_tooSoonColor)
		{
			m_barBackground.color = m_barColor;
		}
	}

	public void UpdateProgress(float _currentValue, float _maxValue)
	{
		if (m_initialized)
		{
			// Example: 45 of 60 gives 0.75; a maximum of zero or below gives a full bar.
			UpdateProgress((_maxValue > 0f) ? (_currentValue / _maxValue) : 1f);
			if (m_lblDebugValue != null)
			{
				m_lblDebugValue.text = _currentValue.ToString("0.00");
				// The label is activated or deactivated only when its state differs from the
				// global toggle.
				if (Global.ToggleDebugHealthIndicators != m_lblDebugValue.gameObject.activeInHierarchy)
				{
					NGUITools.SetActive(m_lblDebugValue.gameObject, Global.ToggleDebugHealthIndicators);
				}
			}
		}
	}

	public virtual void UpdateProgress(float _value)
	{
		if (!m_initialized)
		{
			return;
		}
		m_bar.sliderValue = _value;
		if (m_missingIndicator && m_showMissingIndicatorTimer > 0f)
		{
			// While the bar stays below the recorded value, the timer falls at half the frame
			// rate, so it lasts four seconds. Alpha is the timer clamped to 0–1, which keeps the
			// marker opaque for about two seconds before it fades over the next two. Once the bar
			// reaches the value, the marker disappears at once.
			if (m_missingValue > m_bar.sliderValue)
			{
				m_showMissingIndicatorTimer -= Time.deltaTime / 2f;
			}
			else
			{
				m_showMissingIndicatorTimer = 0f;
			}
			m_missingIndicator.alpha = Mathf.Lerp(0f, 1f, m_showMissingIndicatorTimer);
		}
	}

	public void ShowMissingBar(float _barValue)
	{
		m_missingValue = _barValue;
		if (m_missingIndicator)
		{
			Vector3 zero = Vector3.zero;
			// The position comes from the slider's current value, not from _barValue. Example with
			// a left pivot: a background 200 wide at a value of 0.6 puts the marker at x 120.
			switch (m_barBackground.pivot)
			{
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft:
				zero.x = m_barBackground.transform.localScale.x * m_bar.sliderValue;
				break;
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.Center:
			case UIWidget.Pivot.Bottom:
				zero.x = m_barBackground.transform.localScale.x * 0.5f * (-0.5f + m_bar.sliderValue);
				break;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight:
				zero.x = m_barBackground.transform.localScale.x * (0f - m_bar.sliderValue);
				break;
			}
			m_missingIndicator.transform.localPosition = zero;
			m_showMissingIndicatorTimer = 2f;
		}
	}

	public void SetMaxValue(float _maxValue)
	{
		// Example: with ValueLimit (100, 500) and XScaleLimit (200, 400), a maximum of 300 gives t
		// of 0.5 and a scale of 300; InverseLerp and Lerp clamp values outside these ranges.
		float t = Mathf.InverseLerp(ValueLimit.x, ValueLimit.y, _maxValue);
		float xScale = Mathf.Lerp(XScaleLimit.x, XScaleLimit.y, t);
		Vector3 localScale = m_barForeground.transform.localScale;
		localScale.x = xScale;
		m_barForeground.transform.localScale = localScale;
		localScale = m_barBackground.transform.localScale;
		localScale.x = xScale;
		m_barBackground.transform.localScale = localScale;
	}
}
