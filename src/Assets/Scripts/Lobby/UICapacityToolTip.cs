/*
 * A single tooltip instance: Awake stores it in a static field, and the static ShowText calls fill
 * its text and optional title. A non-empty title turns on the bonus and malus icons and puts the
 * text at the position it had in the scene. An empty title hides both icons and moves the text to
 * DefaultToolTipTextPos. Visibility is set by alpha, not by activating the object: empty tooltip
 * text makes every child widget transparent, any other text makes them opaque.
 */
using UnityEngine;

public class UICapacityToolTip : UITooltip {

    private static UICapacityToolTip   m_instance = null;

    public Vector3 DefaultToolTipTextPos = new Vector3(10.0f, -5.0f, 0.0f );
    public UILabel ToolTipTitle;
    private Vector3 m_capacityTextPos;
    private Transform m_bonusIcon;
    private Transform m_malusIcon;

    void Awake()
    {
        base.Awake();
        // Later instances replace earlier ones; OnDestroy clears the field.
        m_instance = this;

        m_bonusIcon = transform.Find( "BonusIcon" );
        m_malusIcon = transform.Find( "MalusIcon" );
        // Keeps the text's authored position for titled tooltips.
        m_capacityTextPos = m_instance.text.transform.localPosition;
    }

    void OnDestroy()
    {
        base.OnDestroy();
        m_instance = null;
    }
   

    public static void ShowText(string tooltipText)
    {
        ShowText( tooltipText, string.Empty );
    }

    public static  void ShowText(string _tooltipText, string _title)
    {
        if (m_instance != null && m_instance.ToolTipTitle)
        {
            m_instance.ToolTipTitle.text = _title;
            // Both icons show together whenever a title is given.
            m_instance.m_bonusIcon.gameObject.SetActive( _title != string.Empty );
            m_instance.m_malusIcon.gameObject.SetActive( _title != string.Empty );
        }
        if ( _title == string.Empty )
        {
            m_instance.text.transform.localPosition = m_instance.DefaultToolTipTextPos;
        }
        else
        {
            m_instance.text.transform.localPosition = m_instance.m_capacityTextPos;
        }

        m_instance.ShowToolTip( _tooltipText );
    }

    void ShowToolTip(string _tooltipText)
    {
        text.text = _tooltipText;
        foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
            widget.alpha = _tooltipText != string.Empty ? 1.0f : 0.0f;
    }
}
