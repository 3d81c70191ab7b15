/*
 * Scales a child "Bar" transform along X or Y to show a value from 0 to 1, with an optional
 * "MissingBar" marker that fades out. Awake caches the child transforms and renderers and records
 * the bar's authored scale as its full size, and UpdateProgress lerps between zero and that size.
 * ShowMissingBar places the marker and starts a two-second timer, which UpdateProgress runs down
 * on each call. A color set before Awake has found the renderers is kept and applied in Start.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	private const float SHOW_MISSING_BAR_TIME = 2f;

	public bool XAxis = true;

	protected bool m_tooSoonColor;

	protected Color m_barColor;

	/// <summary>
	/// The bar's scale on the chosen axis, read once in Awake; every later bar scale is a fraction
	/// of it.
	/// </summary>
	protected float m_maxScale;

	protected Transform m_scalableBar;

	protected Transform m_progressBar;

	protected Renderer m_barBackground;

	protected Renderer m_barGraphic;

	private Transform m_barMissing;

	private Renderer m_barMissingGraphic;

	private float m_showMissingBarTimer;

	protected float m_currentValue = 1f;

	public Color BarColor
	{
		set
		{
			m_barColor = value;
			if (m_barGraphic)
			{
				m_barGraphic.material.color = value;
			}
			else
			{
				// The renderers are only found in Awake, so the color is kept here and Start
				// applies it.
				m_tooSoonColor = true;
			}
			if (m_barBackground)
			{
				m_barBackground.material.color = value;
			}
			else
			{
				m_tooSoonColor = true;
			}
		}
	}

	public float CurrentValue => m_currentValue;

	public Transform ScalableBar => m_scalableBar;

	protected virtual void Awake()
	{
		m_scalableBar = base.transform.Find("ScalableBar");
		m_progressBar = m_scalableBar.Find("Bar");
		m_barGraphic = m_progressBar.GetComponentInChildren<Renderer>();
		m_barMissing = base.transform.Find("ScalableBar/MissingBar");
		if (m_barMissing)
		{
			m_barMissingGraphic = m_barMissing.GetComponentInChildren<Renderer>();
		}
		if (base.transform.Find("ScalableBar/MiddleBackGround"))
		{
			m_barBackground = base.transform.Find("ScalableBar/MiddleBackGround").GetComponent<Renderer>();
		}
		// XAxis must already be set when Awake runs, because it decides which axis's scale is
		// recorded.
		m_maxScale = (XAxis ? m_progressBar.localScale.x : m_progressBar.localScale.y);
	}

	protected virtual void Start()
	{
		if (m_tooSoonColor)
		{
			m_barGraphic.material.color = m_barColor;
		}
		if (m_barBackground && m_tooSoonColor)
		{
			m_barBackground.material.color = m_barColor;
		}
	}

	public virtual void UpdateProgress(float _value)
	{
		m_currentValue = _value;
		if (m_progressBar)
		{
			// Example: with a full size of 2 and a value of 0.25, the scale is 0.5; Lerp clamps,
			// so values outside 0–1 give zero or the full size.
			float barScale = Mathf.Lerp(0f, m_maxScale, m_currentValue);
			if (m_barMissing)
			{
				// The marker keeps fading only while the bar is shorter than the marker's negated
				// local x and the timer is still running; otherwise it is hidden. The timer drops
				// by one frame's time per call, and alpha is the timer clamped to 0–1, so the
				// marker stays opaque for the first of its two seconds.
				if (barScale < (0f - m_barMissing.localPosition.x) && m_showMissingBarTimer > 0f)
				{
					m_showMissingBarTimer -= Time.deltaTime;
					float a = Mathf.Lerp(0f, 1f, m_showMissingBarTimer);
					Color color = m_barMissingGraphic.renderer.material.color;
					m_barMissingGraphic.renderer.material.color = new Color(color.r, color.g, color.b, a);
				}
				else
				{
					m_barMissingGraphic.renderer.enabled = false;
				}
			}
			m_progressBar.localScale = (XAxis ? new Vector3(barScale, m_progressBar.localScale.y, m_progressBar.localScale.z) : new Vector3(m_progressBar.localScale.x, barScale, m_progressBar.localScale.z));
		}
	}

	public void ShowMissingBar(float _position)
	{
		if (m_barMissing)
		{
			// The position is stored negated, and UpdateProgress negates it again when comparing
			// it with the bar scale.
			m_barMissing.localPosition = new Vector3(0f - _position, m_barMissing.localPosition.y, m_barMissing.localPosition.z);
			Color color = m_barMissingGraphic.renderer.material.color;
			m_barMissingGraphic.renderer.material.color = new Color(color.r, color.g, color.b, 1f);
			m_barMissingGraphic.renderer.enabled = true;
			m_showMissingBarTimer = 2f;
		}
	}

	public void ChangeScalableBarHeight(Vector3 _scale)
	{
		base.transform.localScale = _scale;
		Vector3 localScale = m_progressBar.transform.localScale;
		localScale.y = 1f;
		m_progressBar.transform.localScale = localScale;
	}
}
