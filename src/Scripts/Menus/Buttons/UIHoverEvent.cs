/*
 * Turns OnHover(bool) calls into three messages: enter on a false-to-true change, leave on a
 * true-to-false change, and a single stay message once hovering has lasted HoverStayDelayTime
 * seconds. A missing receiver or an empty function name skips that message. Leaving resets the
 * stay timer and sent flag, so the next hover can fire stay again.
 */
using UnityEngine;

public class UIHoverEvent : MonoBehaviour {

    public GameObject   HoverEnterEventReceiver;
    public string       HoverEnterFunctionName;
    public GameObject   HoverLeaveEventReceiver;
    public string       HoverLeaveFunctionName;
    public GameObject   HoverStayEventReceiver;
    public string       HoverStayFunctionName;
    public float        HoverStayDelayTime = 0.5f;

    public bool         IsHover = false;
    private float       m_hoverStayTimer = 0.0f;
    /// <summary>
    /// Limits the stay message to once per hover.
    /// </summary>
    private bool        m_eventSent = false;	

	// Update is called once per frame
    void Update()
    {
        if (IsHover && HoverStayEventReceiver && HoverStayFunctionName != string.Empty)
        {
            // Example: with a 0.5 s delay and 0.1 s frames, the timer reaches about 0.5 after five
            // frames, and the message goes out on the next.
            if (m_hoverStayTimer < HoverStayDelayTime)
            {
                m_hoverStayTimer += Time.deltaTime;
            }
            else if(!m_eventSent)
            {
                m_eventSent = true;
                if (HoverStayEventReceiver && HoverStayFunctionName != string.Empty)
                    HoverStayEventReceiver.SendMessage(HoverStayFunctionName, SendMessageOptions.DontRequireReceiver);
            }
        }

    }

    private void OnHover(bool _hover)
    {
        // Repeated OnHover(true) calls do not re-send enter.
        if (_hover && IsHover == false)
        {
            if (HoverEnterEventReceiver && HoverEnterFunctionName != string.Empty)
                HoverEnterEventReceiver.SendMessage(HoverEnterFunctionName, SendMessageOptions.DontRequireReceiver);
        }
        else if(_hover == false && IsHover == true)
        {
            if (HoverLeaveEventReceiver && HoverLeaveFunctionName != string.Empty)
                HoverLeaveEventReceiver.SendMessage(HoverLeaveFunctionName, SendMessageOptions.DontRequireReceiver);
        
            m_eventSent = false;
            m_hoverStayTimer = 0.0f;
        }

        // Updated after the comparisons, since they rely on the previous value.
        IsHover = _hover;
    }
}
