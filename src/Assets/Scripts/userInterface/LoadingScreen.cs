/*
 * Registers itself as the shared loading overlay in Global.Loading during Awake, and shows or
 * hides its object with an optional label message. The overlay stays visible at start only in the
 * GamePlay scene or when ShowOnStart is set.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour 
{
    private UILabel m_lblLoadingMessage;
    public bool ShowOnStart = false;
    
    private void Awake()
    {
        Global.Loading = this;
        
        Transform tLblLoading = transform.Find("LoadingMessage");
        if(tLblLoading)
            m_lblLoadingMessage = tLblLoading.GetComponent<UILabel>();

        if(Application.loadedLevelName == "GamePlay")
            ShowOnStart = true;
    }

    private void Start()
    {
        if(!ShowOnStart)
            Hide();
    }
    
    /// <summary>
    /// Calling Show with no argument clears any earlier message.
    /// </summary>
    public void Show(string _message = "")
    {
        if(m_lblLoadingMessage)
            m_lblLoadingMessage.text = _message;

        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    #region Property
    public string Text
    {
        get
        {
            return m_lblLoadingMessage ? m_lblLoadingMessage.text : string.Empty;
        }
        set
        {
            if(m_lblLoadingMessage)
                m_lblLoadingMessage.text = value;
        }
    }
    #endregion
}
