/*
 * A base clickable that sends FunctionName to EventReceiver without requiring a receiver. Activate
 * runs the same OnClick path from code, so subclasses override one method.
 */
using UnityEngine;

/// <summary>
/// Base class
/// </summary>
public class UIButtonPressed : MonoBehaviour
{
    public GameObject EventReceiver;
    public string FunctionName;

    public void Activate()
    {
        OnClick();
    }

    protected virtual void OnClick()
    {
        // Nothing is sent when no EventReceiver is set.
        if (EventReceiver)
            EventReceiver.SendMessage(FunctionName, SendMessageOptions.DontRequireReceiver);
    }
}
