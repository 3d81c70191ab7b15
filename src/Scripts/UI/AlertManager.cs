/*
 * Keeps a pool of AlertQuantity alerts cloned from the child Alert and hands each new message to
 * the next one in turn. Before that, it tells every visible alert that another has started, so
 * each moves up and fades faster.
 */
using UnityEngine;

public class AlertManager : MonoBehaviour
{
    public int AlertQuantity = 4;
    public bool TutorialMessage = false;
    
    protected Alert[] m_alerts;
    protected int m_currentAlert = -1;
    
    protected void Start()
    {
        m_alerts = new Alert[AlertQuantity];
        m_alerts[0] = GetComponentInChildren<Alert>();
        for (int i = 1; i < AlertQuantity; ++i)
        {
            // Clones are parented here and given the first alert's local position and scale, so
            // all of them share one start slot.
            m_alerts[i] = (Alert)Instantiate(m_alerts[0]);
            m_alerts[i].name = "Alert" + i.ToString();
            
            m_alerts[i].transform.parent = transform;
            m_alerts[i].transform.ResetLocal(true);
            m_alerts[i].transform.localPosition = m_alerts[0].transform.localPosition;
            m_alerts[i].transform.localScale = m_alerts[0].transform.localScale;
        }
    }
    
    void Update()
    {
    }

    public void Alert(string _text, Color _color, float _lifespan = 0.0f)
    {
        UpdateAlerts();
        
        m_alerts[m_currentAlert].StartAlert(_text, _color, _lifespan);
    }

    public virtual void AlertKey(string _alertKey, Color _color, float _lifespan = 0.0f)
    {
        UpdateAlerts();
        
        m_alerts[m_currentAlert].StartAlertKey(_alertKey, _color, _lifespan);
    }
    
    protected virtual void UpdateAlerts()
    {
        foreach (Alert alert in m_alerts)
        {
            if (alert.ID != -1)
            {
                alert.OtherAlertStarted();
            }
        }
        
        // m_currentAlert starts at -1, so the first message uses slot 0; with 4 alerts the slots
        // go 0, 1, 2, 3, 0. The reused alert may have just been bumped, but starting it resets its
        // ID to 0.
        ++m_currentAlert;
        if (m_currentAlert >= m_alerts.Length)
        {
            m_currentAlert = 0;
        }
    }
}
