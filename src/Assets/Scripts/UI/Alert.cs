/*
 * Animates one alert label. StartAlert or StartAlertKey resets it to its start position with a
 * fade-in, and each OtherAlertStarted call from the owner pushes it up by YOffset and makes it
 * fade faster. ID counts how many newer alerts have appeared since it started and indexes
 * AlphaSpeeds; -1 means idle. Update advances alpha and position each frame and copies alpha to
 * the label.
 */
using UnityEngine;
using static ControlsInput;

public class Alert : MonoBehaviour
{
    public const float ShowSpeed = 1.0f;

    /// <summary>
    /// 0 for the newest alert and -1 when idle; used as an index into AlphaSpeeds.
    /// </summary>
    public int ID = -1;
    public float YOffset = 0.04f;
    public float OffsetSpeed = 2.0f;
    public float[] AlphaSpeeds = { 1.0f, 2.0f, 3.0f, 4.0f };
    /// <summary>
    /// The alpha to count down from after the fade-in; values above 1 delay the visible fade. For
    /// example, 2 at AlphaSpeeds[0] of 1 per second takes two seconds to reach 0.
    /// </summary>
    public float StartAlpha = 2.0f;

    protected bool m_forceAlphaSpeed = false;
    protected bool m_showAlert;
    protected float m_alpha;
    protected float m_targetAlpha;
    protected bool m_permanent;
    protected Vector3 m_startPosition;
    protected Vector3 m_targetPosition;
    protected UILabel m_label;

    protected string m_localizeKey = string.Empty;

    protected void Start()
    {
        m_startPosition = transform.localPosition;
        m_label = transform.Find("Label").GetComponent<UILabel>();
        m_label.alpha = 0.0f;
    }

    protected void Update()
    {
        // Idle alerts skip the animation; the else branch returns a faded alert to ID -1 and alpha
        // 0.
        if (m_showAlert || m_alpha > 0.0f || m_permanent)
        {
            if (ID == -1)
            {
                m_alpha = 0.0f;
            }
            else if (m_showAlert)
            {
                if (m_alpha < 1.0f)
                {
                    // The fade-in takes about half a second; once alpha reaches 1 it jumps to
                    // m_targetAlpha, which then counts down.
                    m_alpha += Time.deltaTime * 2.0f;
                }
                else
                {
                    m_alpha = m_targetAlpha;
                    m_showAlert = false;
                }
            } 
            else if (!m_permanent)
            {
                // Older alerts fade faster: with the default speeds, an alert two steps old loses
                // 3 alpha per second.
                m_alpha -= Time.deltaTime * AlphaSpeeds[ID];
            }

            if (Mathf.Abs(transform.localPosition.y - m_targetPosition.y) > 0.001f)
            {
                // Lerp covers a fraction of the remaining distance each frame, so the alert eases
                // into its raised slot.
                transform.localPosition = Vector3.Lerp(transform.localPosition, m_targetPosition, OffsetSpeed * Time.deltaTime);
            }
        }
        else if (ID != -1)
        {
            ID = -1;
            m_alpha = 0.0f;
        }

        if (m_label.alpha != m_alpha)
        {
            m_label.alpha = m_alpha;
        }
    }


    public void OtherAlertStarted()
    {
        // Past the last AlphaSpeeds entry the alert is dropped at once. Otherwise a permanent
        // alert becomes temporary so it can fade out.
        ID++;
        if (ID >= AlphaSpeeds.Length)
        {
            ID = -1;
            m_alpha = 0.0f;
        }
        else
        {
            if (m_permanent)
            {
                m_permanent = false;
            }

            m_targetPosition.y += YOffset;
        }
    }

    private void BasicStart(Color _color, float _lifespan)
    {
        m_showAlert = true;
        ID = 0;
        m_alpha = 0.0f;
        // A lifespan of -1 means permanent, 0 means fade from StartAlpha, and any other value is
        // used directly as the alpha to count down from.
        m_permanent = _lifespan == -1;
        m_forceAlphaSpeed = !(_lifespan == 0.0f);

        if (!m_permanent)
        {
            m_targetAlpha = (!m_forceAlphaSpeed) ? StartAlpha : _lifespan;
        }
        else
        {
            m_targetAlpha = StartAlpha;
        }

        // The colour's own alpha is cleared because visibility is driven by the label alpha.
        _color.a = 0.0f;
        m_label.color = _color;
        // Restarting snaps the alert back to its start position and cancels any upward offset from
        // earlier alerts.
        transform.localPosition = m_targetPosition = m_startPosition;
    }

    public void StartAlert(string _text, Color _color, float _lifespan = 0.0f)
    {
        BasicStart(_color, _lifespan);
        m_label.text = _text;
        m_localizeKey = string.Empty;
    }

    public virtual void StartAlertKey(string _alertKey, Color _color, float _lifespan = 0.0f)
    {
        BasicStart(_color, _lifespan);

        m_localizeKey = _alertKey;
        // Cleared first so no previous text remains if Localize cannot run.
        m_label.text = string.Empty;

        Localize();
    }
    protected virtual void Localize()
    {
        if (!string.IsNullOrEmpty(m_localizeKey) && Localization.instance != null)
        {
            m_label.text = Localization.Localize(m_localizeKey);
        }
    }
    string ProcessAlertText(string _text)
    {
        string controllerInputString = string.Empty;
        string processedString = string.Empty;
        bool isSearchingForCtrl = true;
        int controlTagPos = 0;
        int barPos = 0;
        int loopWatchDog = 0;

        while (isSearchingForCtrl && loopWatchDog < 100)
        {
            loopWatchDog++;

            // Replaces each [CTRL]Name[/CTRL] with the main input string of the
            // ControlsInput.Action member called Name and copies the text between tags unchanged.
            // Name must be such a member or Enum.Parse throws, and at most 100 passes run.
            controlTagPos = _text.IndexOf("[CTRL]", barPos);
            isSearchingForCtrl = controlTagPos != -1;

            if (isSearchingForCtrl)
            {
                processedString += _text.Substring(barPos, (controlTagPos - barPos));
                barPos = controlTagPos;

                controlTagPos = _text.IndexOf("[/CTRL]", Mathf.Max(0, controlTagPos - 1));
                if (controlTagPos != -1)
                {
                    int inputLength = (controlTagPos - (barPos + "[CTRL]".Length));
                    controllerInputString = _text.Substring((barPos + "[CTRL]".Length), inputLength);
                    controllerInputString = CustomInputsManager.GetMainInputString((int)System.Enum.Parse(typeof(ControlsInput.Action), controllerInputString));
                    processedString += controllerInputString;

                    barPos = (controlTagPos + "[/CTRL]".Length);
                }
                else
                {
                    // Text from the unmatched [CTRL] onward is not appended.
                    Debug.LogError("Could not find matching [/CTRL] for Localize key : " + m_localizeKey);
                    isSearchingForCtrl = false;
                }
            }
            else
            {
                processedString += _text.Substring(barPos);
            }
        }

        return processedString;
    }
    /// <summary>
    /// Re-applies the localized text when an OnLocalize message arrives.
    /// </summary>
    void OnLocalize()
    {
        Localize();
    }

    public float Alpha { get { return m_alpha; } }
    public bool IsPermanent { get { return m_permanent; } set { m_permanent = value; } }
}
