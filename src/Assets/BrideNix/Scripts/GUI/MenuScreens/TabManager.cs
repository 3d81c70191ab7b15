/*
 * Drives keyboard navigation over the ButtonReaction elements, but only while Global.GeneralChat
 * exists and is inactive. Start hands each element this manager and its index. Tab and Shift+Tab
 * move focus forward or back with wraparound, and can also retarget the Enter action. Return,
 * Backspace and Escape fire their assigned actions. The focus index resets on enable and can be
 * set from outside.
 */
using UnityEngine;

public class TabManager : MonoBehaviour 
{
    public bool ChangeEnterButtonOnTab;

    public ButtonReaction[] MenuElements;
    public ButtonReaction EnterButtonAction;

    public ButtonReaction BackSpaceButtonAction;
    public ButtonReaction EscButtonAction;

    /// <summary>
    /// -1 means nothing is focused: the next Tab moves to 0, and the next Shift+Tab moves to Length
    /// - 1.
    /// </summary>
    private int m_currentTabIndex = -1;
    


	void Start () 
    {
        for (int i = 0; i < MenuElements.Length; i++)
        {
            MenuElements[i].SetTabManager(this, i);
            
        }
	}

	void Update () 
    {
        if (Global.GeneralChat  && !Global.GeneralChat.Active)
        {
            // With zero or one element Tab is ignored, though the key actions below still work.
            if (MenuElements.Length > 1)
            {
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    if (m_currentTabIndex != -1 && MenuElements[m_currentTabIndex])
                        MenuElements[m_currentTabIndex].UnFocus();

                    if (Input.GetKey(KeyCode.LeftShift))
                    {
                        if (m_currentTabIndex > 0)
                        {
                            m_currentTabIndex--;
                        }
                        else
                            m_currentTabIndex = MenuElements.Length - 1;
                    }
                    else
                    {
                        if (m_currentTabIndex < MenuElements.Length - 1)
                        {
                            m_currentTabIndex++;
                        }
                        else
                            m_currentTabIndex = 0;
                    }

                    if (MenuElements[m_currentTabIndex])
                        MenuElements[m_currentTabIndex].Focus();

                    // Return then activates the element that was tabbed to.
                    if (ChangeEnterButtonOnTab)
                        EnterButtonAction = MenuElements[m_currentTabIndex];
                }
            }

            // The else-if chain fires at most one action per frame, with Return taking priority.
            if (Input.GetKeyDown(KeyCode.Return) && EnterButtonAction)
            {
                EnterButtonAction.EnterAction();
            }
            else if (Input.GetKeyDown(KeyCode.Backspace) && BackSpaceButtonAction)
            {
                BackSpaceButtonAction.EnterAction();
            }
            else if (Input.GetKeyDown(KeyCode.Escape) && EscButtonAction)
            {
                EscButtonAction.EnterAction();
            }
        }
	}

    void OnEnable()
    {
        m_currentTabIndex = -1;
    }

    /// <summary>
    /// Pass -1 or a valid index, since Update indexes MenuElements with this value.
    /// </summary>
    public void SetCurrentTabIndex(int _tabIndex)
    {
        m_currentTabIndex = _tabIndex;
    }
}
