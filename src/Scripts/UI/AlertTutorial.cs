/*
 * Extends Alert for tutorial messages with a background panel, an optional image, a "press to
 * continue" label and a completion checkbox. Update ties all of these to the base alpha, showing
 * the continue label for plain steps and the checkbox for action steps. The StartAlertKey
 * overloads choose a text-only or image layout and set the step type. Localized text has its
 * [CTRL] tags replaced with input names.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlertTutorial : Alert
{
    const float SWAP_TIME = 3.0f;
    float m_imageAlphaModifier = 1.0f;
    UISprite m_tutorialImage;
    bool m_image = false;
    UIPanel m_backgrounds;
    UISprite m_textBg;
    UISprite m_imageBg;

    /// <summary>
    /// Sprite names from the localized image value, split on ';'; the first one is shown.
    /// </summary>
    List<string> m_imageSwapList = new List<string>();

    /// <summary>
    /// True when the player must perform an action, ticked via StepCompleted, rather than press to
    /// continue.
    /// </summary>
    bool m_actionStep = false;

    UICheckbox m_chkCompleted;
    UILabel m_chkLabel;
    UISprite m_chckBg;

    UILabel m_pressToContinue;

    private void Awake()
    {
    }

    new protected void Start()
    {
        // base.Start must run first so that m_label exists; the rest finds child widgets by fixed
        // paths and makes them transparent.
        base.Start();

        m_backgrounds = transform.Find("Backgrounds").GetComponent<UIPanel>();
        m_textBg = transform.Find("Backgrounds/TextBackground").GetComponent<UISprite>();
        m_textBg.alpha = 0.0f;

        m_imageBg = transform.Find("Backgrounds/ImageBackground").GetComponent<UISprite>();
        m_imageBg.alpha = 0.0f;

        m_tutorialImage = transform.Find("Image").GetComponent<UISprite>();
        m_tutorialImage.alpha = 0.0f;

        m_pressToContinue = transform.Find("Continue/Label").GetComponent<UILabel>();
        m_pressToContinue.alpha = 0.0f;

        m_chkCompleted = transform.Find("Continue/Checkbox").GetComponent<UICheckbox>();
        m_chckBg = m_chkCompleted.GetComponentInChildren<UISprite>();
        m_chkLabel = m_chkCompleted.GetComponentInChildren<UILabel>();

        // The checkbox stays inactive until an action step enables it.
        NGUITools.SetActive(m_chkCompleted.gameObject, false);

        // The continue label's localized text can contain [CTRL] tags, so it is processed here
        // once.
        m_pressToContinue.text = ProcessAlertText(Localization.Localize(m_pressToContinue.GetComponent<UILocalize>().key));
    }

     new protected void Update()
    {
        base.Update();
        
        if (m_backgrounds.alpha != m_alpha)
        {
            m_backgrounds.alpha = m_alpha;
        }

        // The factor is 1 or 0, so exactly one of the continue label and the checkbox follows the
        // alert alpha.
        float onTutorialAlertDefaultAlpha = !m_actionStep ? 1.0f : 0.0f;
        float newAlpha = (m_alpha * onTutorialAlertDefaultAlpha);
        if (m_pressToContinue.alpha != newAlpha)
        {
            m_pressToContinue.alpha = newAlpha;
        }

        float onTutorialAlertActionAlpha = m_actionStep ? 1.0f : 0.0f;
        newAlpha = (m_alpha * onTutorialAlertActionAlpha);
        if (m_chkCompleted.checkSprite.alpha != newAlpha)
        {
            // The tick sprite follows alpha only once checked, so an unchecked box shows its
            // background and label without a tick.
            if (m_chkCompleted.isChecked)
            {
                m_chkCompleted.checkSprite.alpha = newAlpha;
            }

            m_chckBg.alpha = newAlpha;
            m_chkLabel.alpha = newAlpha;

        }

        if (m_image)
        {
            // m_imageAlphaModifier scales the image against the text fade; it is set to 1 when an
            // image starts.
            m_tutorialImage.alpha = m_alpha * m_imageAlphaModifier;
        }
    }

    public void StepCompleted()
    {
        m_chkCompleted.isChecked = true;
    }

    public override void StartAlertKey(string _alertKey, Color _color, float _lifespan)
    {
        base.StartAlertKey(_alertKey, _color, _lifespan);

        // Text-only layout: after the base start, the image is hidden and the text background
        // shown.
        m_image = false;

        m_textBg.alpha = 1.0f;
        m_imageBg.alpha = 0.0f;
        m_tutorialImage.alpha = 0.0f;
    }

    public void StartAlertKey(string _alertKey, Color _color, float _lifespan, bool _actionStep)
    {
        m_actionStep = _actionStep;

        // Unticks only for action steps; the checkbox parts and the continue label start
        // transparent and fade in with the alert.
        if (_actionStep)
        {
            m_chkCompleted.isChecked = false;
        }
        NGUITools.SetActive(m_chkCompleted.gameObject, _actionStep);
        m_chkCompleted.checkSprite.alpha = 0.0f;
        m_chckBg.alpha = 0.0f;
        m_chkLabel.alpha = 0.0f;

        m_pressToContinue.alpha = 0.0f;

        // This resolves to the override above, which sets the text-only layout.
        StartAlertKey(_alertKey, _color, _lifespan);
    }

    public void StartAlertKey(string _alertKey, Color _color, float _lifespan, string _imageKey, bool _actionStep)
    {
        // Calls base directly rather than the override, so the image layout set below is not
        // reset.
        base.StartAlertKey(_alertKey, _color, _lifespan);

        m_actionStep = _actionStep;
        if (_actionStep)
        {
            m_chkCompleted.isChecked = false;
        }
        NGUITools.SetActive(m_chkCompleted.gameObject, _actionStep);
        m_chkCompleted.checkSprite.alpha = 0.0f;
        m_chckBg.alpha = 0.0f;
        m_chkLabel.alpha = 0.0f;

        m_pressToContinue.alpha = 0.0f;

        m_image = !string.IsNullOrEmpty(_imageKey);
        m_tutorialImage.alpha = 0.0f;

        // Falls back to the text layout when there is no image key or no Localization instance.
        if (m_image && Localization.instance != null)
        {
            m_textBg.alpha = 0.0f;
            m_imageBg.alpha = 1.0f;
            
            m_imageSwapList.Clear();
            // For example, a value "a;b" gives ["a", "b"] and shows sprite "a".
            m_imageSwapList.AddRange(Localization.Localize(_imageKey).Split(';'));

            m_tutorialImage.spriteName = m_imageSwapList[0];
            m_imageAlphaModifier = 1.0f;
        }
        else
        {
            m_textBg.alpha = 1.0f;
            m_imageBg.alpha = 0.0f;
            m_image = false;
        }
    }
    /// <summary>
    /// Same as the base version, but with [CTRL] tags resolved.
    /// </summary>
    protected override void Localize()
    {
        if (!string.IsNullOrEmpty(m_localizeKey) && Localization.instance != null)
        {
            m_label.text = ProcessAlertText(Localization.Localize(m_localizeKey));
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
                    controllerInputString = ControlsInput.CustomInputsManager.GetMainInputString((int)System.Enum.Parse(typeof(ControlsInput.Action), controllerInputString));
                    processedString += controllerInputString;

                    barPos = (controlTagPos + "[/CTRL]".Length);
                }
                else
                {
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
}
