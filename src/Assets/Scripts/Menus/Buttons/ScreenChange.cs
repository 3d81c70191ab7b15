/*
 * Switches menu screens, whether a button reaction fires or Activate is called directly. When the
 * component is enabled, it hides, then toggles, then displays its listed transforms in that order,
 * so a transform in both the hidden and displayed lists ends up shown.
 */
using UnityEngine;

public class ScreenChange : ButtonReaction
{
    public Transform[] DisplayedScreens, HidenScreens, ToggledScreens;

	// Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// A transform with a MenuScreen is activated through that MenuScreen, and only while it is
    /// inactive; any other transform is set active directly.
    /// </summary>
    void displayScreens()
    {
        for (int i = 0; i < DisplayedScreens.Length; ++i)
        {
            MenuScreen s = DisplayedScreens[i].GetComponent<MenuScreen>();
            if (s == null)
                DisplayedScreens[i].gameObject.SetActive(true);
            else if (!DisplayedScreens[i].gameObject.activeInHierarchy)
                s.Activate();
            
        }
    }

    void toggleScreens()
    {
        for (int i = 0; i < ToggledScreens.Length; ++i)
        {
            MenuScreen s = ToggledScreens[i].GetComponent<MenuScreen>();
            if (s == null)
                ToggledScreens[i].gameObject.SetActive(!ToggledScreens[i].gameObject.activeInHierarchy);
            else if (ToggledScreens[i].gameObject.activeInHierarchy)
                s.Deactivate();
            else
                s.Activate();
            
        }
    }

    /// <summary>
    /// Deactivates directly, without going through any MenuScreen.
    /// </summary>
    void hideScreens()
    {
        for (int i = 0; i < HidenScreens.Length; ++i)
        {
            HidenScreens[i].gameObject.SetActive(false);
        }
    }
    
    public override void Activate()
    {
        OnClick();
    }

    protected virtual void OnClick()
    {
        if (enabled)
        {
            hideScreens();
            toggleScreens();
            displayScreens();
        }
    }

    protected override void Activated(object _sender,System.EventArgs _e)
    {
        base.Activated(_sender, _e);
        
        OnClick();
    }
}
