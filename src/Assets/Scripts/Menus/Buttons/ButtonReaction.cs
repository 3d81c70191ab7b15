/*
 * A base reaction that sits next to a Button: it subscribes Activated to the button's Click event,
 * plays the menu accept sound and, when given a TabManager, switches that manager to its tab
 * index. Subscription is tried in Awake and again in Start if no Button was found earlier, and
 * Start looks up the MenuManager object for audio. EnterAction, Activate, Focus and UnFocus let
 * other code trigger the reaction or set hover state without the mouse.
 */
using UnityEngine;

public class ButtonReaction : MonoBehaviour
{
    protected Button m_button;
    protected TabManager m_tabManager;
    protected MenuAudioManager m_menuAudioManager;
    /// <summary>
    /// Stays -1 until SetTabManager assigns a tab; it is only used when a TabManager is set.
    /// </summary>
    protected int m_tabIndex = -1;
    
    public Button Button{ get{ return m_button; } set {m_button = value;} }
    // Use this for initialization

    protected void Awake()
    {
        m_button = GetComponent<Button>();
        if (m_button)
        {
            m_button.Click += Activated;
        }
    }

    protected void Start () 
    {
        // Retries for a Button that was missing at Awake; the null check keeps Awake's
        // subscription from being doubled.
        if (m_button == null)
        {
            m_button = GetComponent<Button>();
            if (m_button) 
            {
                m_button.Click += Activated; 
            }
        }

        GameObject manager  = GameObject.Find("MenuManager");
        if (manager)
            m_menuAudioManager = manager.GetComponent<MenuAudioManager>();
        else
            Debug.LogError("Could not find MenuManager");
	}

    void Update()
    {
    }

    public virtual void EnterAction()
    {
        // Null sender and args, since no Click event is involved; hover is cleared afterwards.
        Activated(null, null);
        m_button.IsMouseHover = false;
    }

    public virtual void Focus()
    {
        // Focus and UnFocus need a Button to have been found.
        m_button.IsMouseHover = true;
    }

    public virtual void UnFocus()
    {
        m_button.IsMouseHover = false;
    }

    protected virtual void Activated(object _sender, System.EventArgs _e)
    {
        if (m_menuAudioManager)
            m_menuAudioManager.Accept();

        // Without a TabManager the reaction only plays the sound.
        if (m_tabManager)
            m_tabManager.SetCurrentTabIndex(m_tabIndex);
    }

    public virtual void Activate()
    {
        Activated(null, null);
    }

    public void SetTabManager( TabManager _manager, int _tabIndex)
    {
        m_tabManager = _manager;
        m_tabIndex = _tabIndex;
    }

}
