/*
 * A keybind button that forwards every click, with its IsAltKeybind flag, to EventReceiver, and
 * also messages DoubleClickEventListener when two clicks fall within DoubleClickDelay.
 */
using UnityEngine;

public class UIKeybindPressed : UIButtonClickEvent
{
    public bool IsAltKeybind;

    public float DoubleClickDelay = 0.4f;

    public GameObject DoubleClickEventListener;

    public string DoubleClickFunctionName;

    private bool m_doubleClicked;

    private float m_newClickTime;

    private float m_doubleClickStartTime = -1f;

    protected override void OnClick()
    {
        if (EventReceiver && !string.IsNullOrEmpty(FunctionName))
        {
            EventReceiver.SendMessage(FunctionName, IsAltKeybind, SendMessageOptions.DontRequireReceiver);
        }
        m_newClickTime = Time.time;
        // The comparison is inclusive, so clicks exactly 0.4 s apart still count, and a delay of
        // zero makes every click a double click.
        if (DoubleClickDelay == 0f || m_newClickTime - m_doubleClickStartTime <= DoubleClickDelay)
        {
            m_doubleClicked = true;
        }
        else
        {
            m_doubleClickStartTime = m_newClickTime;
        }
        if (m_doubleClicked)
        {
            if (DoubleClickEventListener && !string.IsNullOrEmpty(DoubleClickFunctionName))
            {
                DoubleClickEventListener.SendMessage(DoubleClickFunctionName, IsAltKeybind, SendMessageOptions.DontRequireReceiver);
            }
            m_doubleClicked = false;
        }
    }
}
