/*
 * A radar blip that switches between a normal child indicator and an optional special one, and
 * fades their sprites using a flicker timer. Other code sets FlickerTimer, and Update turns it
 * into an alpha each frame while the indicator is active. Show sets both the active flag and the
 * GameObject's active state, so a hidden indicator stops updating its alpha.
 */
using UnityEngine;

public class RadarIndicator : MonoBehaviour
{
	public float FlickerTimer;

	[SerializeField]
	protected bool m_isSpecialTarget;

	protected UIPanel m_panel;

	protected GameObject m_indicatorsHolder;

	protected GameObject m_normalIndicator;

	protected GameObject m_specialIndicator;

	protected UISprite m_normalTexture;

	protected UISprite m_specialTexture;

	protected Color m_color;

	public float BlipFrequency = 1f;

	public bool IsOffScreenIndicator;

	protected bool m_isActive = true;

	public bool IsActive => m_isActive;

	protected virtual void Awake()
	{
		m_panel = GetComponent<UIPanel>();
		m_indicatorsHolder = base.transform.Find("Indicators").gameObject;
		m_normalIndicator = base.transform.Find("Indicators/NormalIndicator").gameObject;
		// The normal indicator is required, but its "MainIndicator" sprite is optional.
		Transform transform = m_normalIndicator.transform.Find("MainIndicator");
		if (transform)
		{
			m_normalTexture = transform.GetComponent<UISprite>();
		}
		// The special indicator is optional; when it exists it starts hidden so that the normal
		// one shows.
		transform = base.transform.Find("Indicators/SpecialIndicator");
		if (transform)
		{
			m_specialIndicator = transform.gameObject;
			m_specialTexture = m_specialIndicator.transform.Find("MainIndicator").GetComponent<UISprite>();
		}
		if (m_specialIndicator)
		{
			m_specialIndicator.SetActive(value: false);
		}
	}

	protected void Start()
	{
	}

	protected void Update()
	{
		// Example: a FlickerTimer of 0.25 with a BlipFrequency of 1 gives an alpha of 0.75.
		// ChangeAlpha runs only when this differs from the panel's alpha and the indicator is
		// active.
		float alpha = 1f - FlickerTimer / BlipFrequency;
		if (alpha != m_panel.alpha && m_isActive)
		{
			ChangeAlpha(alpha);
		}
	}

	public virtual void Show(bool _show)
	{
		m_isActive = _show;
		base.gameObject.SetActive(_show);
	}

	protected virtual void ChangeAlpha(float _alpha)
	{
		if (m_normalTexture != null)
		{
			m_normalTexture.alpha = _alpha;
		}
		if (m_specialTexture != null)
		{
			m_specialTexture.alpha = _alpha;
		}
	}

	public virtual void ShowSpecialIndicator(bool _active)
	{
		m_isSpecialTarget = _active;
		// Only one of the two indicators shows at a time; with no special child, activating
		// special hides the normal one and leaves nothing visible.
		m_normalIndicator.SetActive(!_active);
		if (m_specialIndicator)
		{
			m_specialIndicator.SetActive(_active);
		}
	}
}
