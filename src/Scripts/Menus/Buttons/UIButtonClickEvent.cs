/*
 * Visual layer over a UIButton. Awake finds the optional child sprites Unpressed, Hover, Disabled
 * and Glow, plus the Label, and Update drives them each frame. Hover and disabled overlays fade
 * over HoverTimeDelay and DisabledTimeDelay seconds; holding the left mouse button while hovered
 * shows the pressed state, and Glow follows pressed or forced-pressed. OnHover from the UI input
 * sets the hover flag, while ShowHover and PressVisual force those states from code. Text set
 * before Start is applied to the label then; otherwise the label's own text is read into m_text.
 */
using UnityEngine;

/// <summary>
/// This object is the base for all button effects
/// The button is always on top of the unpressed sprite
/// </summary>

public class UIButtonClickEvent : UIButtonPressed
{

    #region Button sprites
    protected UIButton m_button;
    protected UIButton m_button2;
    protected UISprite m_unpressedEffect;
    protected UISprite m_hoverSprite;
    protected UISprite m_disabledEffect;
    protected UISprite m_glow;
    #endregion
    protected UILabel m_textContent;
    /// <summary>
    /// Holds text assigned before Start or with no label; empty means keep the label's authored
    /// text.
    /// </summary>
    protected string m_text = string.Empty;
    
    #region Button timers
    public float HoverTimeDelay = 0.2f;
    /// <summary>
    /// Set by ShowHover; it stops Update's hover fade and OnDisable's hover reset.
    /// </summary>
    protected bool m_forceHover;
    protected bool m_isHover = false;
    public float PressTimeDelay = 0.0f;
    /// <summary>
    /// Set by PressVisual; it keeps the pressed state after the mouse is released.
    /// </summary>
    protected bool m_forcePressed;
    protected bool m_isPressed = false;
    /// <summary>
    /// Fade progress timers, kept between 0 and 1.
    /// </summary>
    protected float m_hoverTimer = 0;
    protected float m_pressTimer = 0;
    public float DisabledTimeDelay = 0.2f;
    protected float m_disabledTimer = 0;
    #endregion
	
    /// <summary>
    /// When true, no Label child is needed and Text uses only m_text.
    /// </summary>
    public bool IsTextFreeButton = false;	

	// Use this for initialization
    protected void Awake()
    {
        m_button = GetComponent<UIButton>();

        if (transform.Find("Unpressed"))
            m_unpressedEffect = transform.Find("Unpressed").GetComponent<UISprite>();

        Transform hoverTransform = transform.Find("Hover");
        if (hoverTransform)
        {
            m_hoverSprite = hoverTransform.GetComponent<UISprite>();
            // The hover overlay starts invisible, as does the disabled one below.
            m_hoverSprite.alpha = 0.0f;
        }

        Transform disable = transform.Find("Disabled");
        if (disable)
        { 
            m_disabledEffect = disable.GetComponent<UISprite>();
            m_disabledEffect.alpha = 0.0f;
        }

        Transform glow = transform.Find("Glow");
        if (glow)
        {
            m_glow = glow.GetComponent<UISprite>();
        }

		if (!IsTextFreeButton)
        {	
        	// A Label child is required unless IsTextFreeButton is set.
        	m_textContent = transform.Find("Label").GetComponent<UILabel>();
		}
	}
	
	protected void Start ()
	{
        if (!IsTextFreeButton)
        {
			// Text set before Start takes priority over the label's authored text.
			if(m_text == string.Empty)
			{
				m_text = m_textContent.text;
			}
			else
			{
				m_textContent.text = m_text;
			}
		}
	}
	
	// Update is called once per frame
    protected void Update ()
    {        
        if (m_glow)
        {
            // Forced-pressed glow shows only while the button is enabled.
            bool wantToBeActive = m_isPressed || (m_forcePressed && m_button.isEnabled);
            if (wantToBeActive != m_glow.gameObject.activeInHierarchy)
                m_glow.gameObject.SetActive(wantToBeActive);
        }
        // Pressed while hovered with the left button held; released once either ends, unless
        // pressing is forced.
        if (m_isHover && Input.GetMouseButton(0))
        {
            Press(true);
        }
        else 
        {
            if (!m_forcePressed && m_isPressed)
                Press(false);
        }


        if (m_hoverSprite && !m_forceHover)
        {
            if (m_isHover && m_hoverSprite.alpha < 1)
            {
                // Step is deltaTime / HoverTimeDelay, so a 0.2 s delay at 0.05 s per frame fills
                // in 4 frames; a zero delay jumps the whole way in one frame.
                m_hoverTimer += HoverTimeDelay != 0 ? Time.deltaTime / HoverTimeDelay : 1;
                m_hoverSprite.alpha = Mathf.Lerp(0, 1, m_hoverTimer);
                // The timer is clamped after use; Mathf.Lerp already clamps its t, so alpha stays
                // within 0 to 1.
                if (m_hoverTimer > 1)
                    m_hoverTimer = 1;    
            }
            else if (!m_isHover && m_hoverSprite.alpha > 0)
            {
                m_hoverTimer -= HoverTimeDelay != 0 ? Time.deltaTime / HoverTimeDelay : 1;
                m_hoverSprite.alpha = Mathf.Lerp(0, 1, m_hoverTimer);
                if (m_hoverTimer < 0)
                    m_hoverTimer = 0;            
            }
        }
        if (m_disabledEffect)
        {
            // The disabled overlay fades the same way, following the button's enabled state.
            if (!m_button.isEnabled && m_disabledEffect.alpha < 1)
            {
                m_disabledTimer += DisabledTimeDelay != 0 ? Time.deltaTime / DisabledTimeDelay : 1;
                m_disabledEffect.alpha = Mathf.Lerp(0, 1, m_disabledTimer);
                if (m_disabledTimer > 1)
                    m_disabledTimer = 1;
            }
            else if (m_button.isEnabled && m_disabledEffect.alpha > 0)
            {
                m_disabledTimer -= DisabledTimeDelay != 0 ? Time.deltaTime / DisabledTimeDelay : 1;
                m_disabledEffect.alpha = Mathf.Lerp(0, 1, m_disabledTimer);
                if (m_disabledTimer < 0)
                    m_disabledTimer = 0;
            }
        }
    }

    public void ShowHover(bool _show)
    {
        m_forceHover = _show;
        // Sets alpha at once, skipping the fade; this needs a Hover child.
        m_hoverSprite.alpha = _show ? 1 : 0;
    }

    protected virtual void Press(bool _pressed)
    {
        // The Unpressed sprite is hidden while pressed.
        m_isPressed = _pressed;
        if (m_unpressedEffect)
            m_unpressedEffect.gameObject.SetActive(!_pressed);
    }

    public void PressVisual(bool _pressed)
    {
        // The forced state holds through Update until PressVisual(false).
        m_forcePressed = _pressed;
        Press(_pressed);
    }

    public void SetColor(Color _color)
    {
        // Uses one colour for both the UIButton's hover and pressed tints.
        m_button.hover = _color;
        m_button.pressed = _color;
    }

    protected virtual void OnHover(bool _hover)
    {
        // Hover changes are ignored while disabled, so a button disabled while hovered keeps
        // m_isHover true.
        if (m_button.isEnabled)
            m_isHover = _hover;
    }

    void OnDisable()
    {
        // Clears hover on disable unless forced, so a re-enabled button does not start hovered.
        if (!m_forceHover)
            m_isHover = false;
    }
    
    #region Properties

    public UIButton Button
    {
        get { return m_button; }
    }

    public string Text
    {
        get { return m_textContent ? m_textContent.text : m_text; }
        // Without a label the value waits in m_text for Start; with one, both are updated.
        set { if (!m_textContent) m_text = value; else m_textContent.text = m_text = value; }
    }

    public Color TextColor
    {
        // Needs a Label child.
        get { return m_textContent.color; }
        set { m_textContent.color = value; }
    }

    public bool IsHover
    {
        get { return m_isHover; }
    }
    
    public bool isEnabled
    {
        get { return m_button.isEnabled; }
        set { m_button.isEnabled = value; }
    }
    #endregion
}
