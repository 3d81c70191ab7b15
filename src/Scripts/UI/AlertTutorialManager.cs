/*
 * An alert pool used only in tutorial mode: outside it, it destroys itself, and in it, it can
 * register as the tutorial's message display. Its AlertKey overloads choose an image key and start
 * the current AlertTutorial with or without an image, so the pooled alerts must be AlertTutorial
 * components.
 */
using UnityEngine;

public class AlertTutorialManager : AlertManager
{
    private void Awake()
    {
        // Destroying here stops Start and any later alerts during normal play.
        if (!Global.TutorialMode)
        {
            Destroy(gameObject);
        }
    }

     new protected void Start()
     {
         if (Global.TutorialMode && TutorialMessage)
            Global.TutorialManager.MessageDisplay = this;

         base.Start();
     }

    void Update()
    {
    }

    public void AlertKey(string _alertKey, Color _color, float _lifespan, string _imageKey = "", bool _actionStep = false)
    {
        UpdateAlerts();

        // With no image key given, the default is the alert key plus "_img".
        if (string.IsNullOrEmpty(_imageKey))
        {
            _imageKey = _alertKey + "_img";
        }

        // The image layout is used only when the key exists in localization; otherwise the
        // text-only action-step overload runs.
        if (Localization.instance != null && Localization.ContainsKey(_imageKey))
        {
            ((AlertTutorial)m_alerts[m_currentAlert]).StartAlertKey(_alertKey, _color, _lifespan, _imageKey, _actionStep);
        }
        else
        {
            ((AlertTutorial)m_alerts[m_currentAlert]).StartAlertKey(_alertKey, _color, _lifespan, _actionStep);
        }
    }

    public void AlertKey(string _alertKey, Color _color, float _lifespan, bool _actionStep = false, bool _isControlSpecific = false)
    {
        string _controllerImage = string.Empty;

        if (_isControlSpecific)
        {
            if (Global.LocalPlayerSystem.Controller == ControlsInput.ControllerType.MOUSE)
            {
                _controllerImage = "_mouse";
            }
            else if (Global.LocalPlayerSystem.Controller == ControlsInput.ControllerType.GAMEPAD)
            {
                _controllerImage = "_gamepad";
            }
            else
            {
                _controllerImage = "_joystick";
            }
        }

        // For example, key "Step1" on a gamepad with _isControlSpecific gives "Step1_img_gamepad".
        // A controller that is neither mouse nor gamepad gets "_joystick", and without
        // _isControlSpecific the key is "Step1_img".
        string imageKey = _alertKey + "_img" + _controllerImage;

        AlertKey(_alertKey, _color, _lifespan, imageKey, _actionStep);
    }
    public void DeactivatePermanentMessage()
    {
        // Only the newest alert is released; once it is no longer permanent, it fades out at its
        // current AlphaSpeeds rate. A value of -1 means no alert has been shown yet.
        if (m_currentAlert != -1 && m_alerts[m_currentAlert].IsPermanent)
        {
            m_alerts[m_currentAlert].IsPermanent = false;
        }
    }
    public void StepCompleted()
    {
        // Ticks the newest alert's checkbox; ignored before any alert has been shown.
        if (m_currentAlert != -1)
        {
            ((AlertTutorial)m_alerts[m_currentAlert]).StepCompleted();
        }
    }

    protected override void UpdateAlerts()
    {
        base.UpdateAlerts();
    }
}
