/*
 * A base window that shows and hides by toggling its GameObject's active state, and holds the
 * EventReceiver and FunctionName that subclasses such as TextBoxWindow send messages to.
 */
using UnityEngine;

public class UIWindow : MonoBehaviour {

    public GameObject EventReceiver;
    public string FunctionName;

    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);        
    }
}
