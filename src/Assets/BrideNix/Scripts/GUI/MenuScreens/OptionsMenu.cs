/*
 * Binds the options panel under OptionElements (mouse settings, three volume sliders and a
 * key-binding window) to the local ship controls and AudioSourceController. Update watches the
 * panel being shown or hidden. On show it fills the widgets from current ship and audio values,
 * and on hide it decides whether the next show should reload them. The change callbacks mark
 * edits, and the volume callbacks apply sound changes immediately. ApplyPressed starts ApplyPrefs,
 * which writes ship settings, saves volumes to PlayerPrefs a frame later and reports the result of
 * DatabaseManager.ApplyPreferences. The static LoadAudioOptions restores the saved volumes without
 * needing an instance.
 */
using System.Collections;
using UnityEngine;

public class OptionsMenu : MonoBehaviour 
{
    /// <summary>
    /// Turns a 0..1 slider value into the whole-number label, e.g. 0.8 becomes "80".
    /// </summary>
    private const float VOLUME_DISPLAY_MULT = 100;

    /// <summary>
    /// When true, ApplyPrefs shows neither the success nor the failure message box.
    /// </summary>
    public bool InGameOptions = false;

    /// <summary>
    /// Links
    /// </summary>
    public Transform OptionElements; //All the element compiled in this program
    /// <summary>
    /// Last seen active state of OptionElements, so Update reacts once per show and once per hide
    /// instead of every frame.
    /// </summary>
    private bool m_optionElementsWereActive; //for toggling purposes

    /// <summary>
    /// Root for the sensitivity sliders, their labels and the mouse-stick checkbox, so Awake must
    /// resolve it before those lookups.
    /// </summary>
    private Transform MouseAdvanceOptions;

    /// <summary>
    /// Stays null until the local player's ship controls report Initialized; while null, shows skip
    /// loading ship values and ApplyPrefs skips the ship block.
    /// </summary>
    private ShipControls m_shipControls;
    private UIPopupList m_ddControllers;

    private UILabel m_lblMouseSensXValue;
    private UILabel m_lblMouseSensYValue;
    private UICheckbox m_chkInvertY;
    private UICheckbox m_chkMouseStick;
    private UISlider m_sldMouseSensX;
    private UISlider m_sldMouseSensY;

    private Transform m_audioContainer;
    private UILabel m_lblMasterVolumeValue;
    private UILabel m_lblMusicVolumeValue;
    private UILabel m_lblSoundsVolumeValue;
    private UISlider m_sldMasterVolume;
    private UISlider m_sldMusicVolume;
    private UISlider m_sldSoundsVolume;

    private KeyBindingWindow m_keyBindingWindow;

    /// <summary>
    /// Vars
    /// </summary>

    public float MaxMouseSensX = 40;
    /// <summary>
    /// A slider value from 0 to 1 is multiplied by these bounds to give RotSens, e.g. slider 0.5
    /// times 40 gives 20.
    /// </summary>
    public float MaxMouseSensY = 40;
    /// <summary>
    /// Set by every change callback and cleared by ApplyPressed and on hide.
    /// </summary>
    private bool m_prefHasChanged;
    /// <summary>
    /// Starts true, so the first show with ship controls available copies their values into the
    /// widgets.
    /// </summary>
    private bool m_loadPrefs = true;

    /// <summary>
    /// Each widget is found by a fixed child path; if a path is renamed, Find returns null and the
    /// chained GetComponent call throws.
    /// </summary>
    private void Awake()
    {
        //Leftside
        m_chkInvertY = OptionElements.Find("Controls/chkInvertY").GetComponent<UICheckbox>(); ;
        MouseAdvanceOptions = OptionElements.Find("Controls/MouseAdvance");

        //Middle
        m_sldMouseSensX = MouseAdvanceOptions.Find("sldMouseSensX").GetComponent<UISlider>();
        m_sldMouseSensY = MouseAdvanceOptions.Find("sldMouseSensY").GetComponent<UISlider>();
        m_chkMouseStick = MouseAdvanceOptions.Find("chkMouseStick").GetComponent<UICheckbox>();
        m_lblMouseSensXValue = MouseAdvanceOptions.Find("lblMouseSensXValue").GetComponent<UILabel>();
        m_lblMouseSensYValue = MouseAdvanceOptions.Find("lblMouseSensYValue").GetComponent<UILabel>();

        m_keyBindingWindow = OptionElements.Find("KeyBindings").GetComponent<KeyBindingWindow>();


        m_audioContainer = OptionElements.Find("Controls/Audio");
        m_lblMasterVolumeValue = m_audioContainer.Find("lblMasterVolumeValue").GetComponent<UILabel>();
        m_lblMusicVolumeValue = m_audioContainer.Find("lblMusicVolumeValue").GetComponent<UILabel>();
        m_lblSoundsVolumeValue = m_audioContainer.Find("lblSoundsVolumeValue").GetComponent<UILabel>();

        m_sldMasterVolume = m_audioContainer.Find("sldMasterVolume").GetComponent<UISlider>();
        m_sldMusicVolume = m_audioContainer.Find("sldMusicVolume").GetComponent<UISlider>();
        m_sldSoundsVolume = m_audioContainer.Find("sldSoundsVolume").GetComponent<UISlider>();

        // With no MasterVolume key saved yet, all three sliders start at 0.8, the same default
        // LoadAudioOptions uses.
        if (!PlayerPrefs.HasKey("MasterVolume"))
        {
            float _value = 0.8f;
            m_sldSoundsVolume.sliderValue = m_sldMusicVolume.sliderValue = m_sldMasterVolume.sliderValue = _value;
        }
    }

    void Update()
    {
        // Ship controls can appear after this menu exists, so this polls each frame until they are
        // initialized.
        if (m_shipControls == null && Global.LocalPlayerSystem && Global.LocalPlayerSystem.PlayerShipControls.Initialized)
            m_shipControls = Global.LocalPlayerSystem.PlayerShipControls;

        if (m_optionElementsWereActive == false && OptionElements.gameObject.activeInHierarchy)
        {
            m_optionElementsWereActive = true;

            if (m_shipControls)
            {
                // m_loadPrefs is true on first use or after the panel was closed with unapplied
                // edits, so closing without Apply brings back the ship's real values on the next
                // open.
                if (m_loadPrefs)
                {
                    m_loadPrefs = false;
                    m_chkInvertY.isChecked = m_shipControls.ReverseMouseY;

                    // The reverse of ApplyPrefs' scaling, e.g. RotSens.x 10 divided by 40 gives
                    // slider 0.25.
                    m_sldMouseSensX.sliderValue = m_shipControls.RotSens.x / MaxMouseSensX;
                    m_sldMouseSensY.sliderValue = m_shipControls.RotSens.y / MaxMouseSensY;
                    m_chkMouseStick.isChecked = m_shipControls.MousestickMode;
                }
            }

            // Volumes are re-read on every show, not only when m_loadPrefs is set, because the
            // volume callbacks change AudioSourceController directly.
            m_sldMasterVolume.sliderValue = AudioSourceController.MasterVolume;
            m_sldMusicVolume.sliderValue = AudioSourceController.MusicVolume;
            m_sldSoundsVolume.sliderValue = AudioSourceController.SoundsVolume;
        }
        else if (m_optionElementsWereActive == true && !OptionElements.gameObject.activeInHierarchy)
        {
            m_optionElementsWereActive = false;
            // Unapplied edits force a reload on the next show; applied or unchanged settings keep
            // the widgets as they are.
            m_loadPrefs = m_prefHasChanged;
            m_prefHasChanged = false;
        }
    }

    private IEnumerator ApplyPrefs()
    {
        if (m_shipControls)
        {
            Global.LocalPlayerSystem.IsMouseStickMode = m_chkMouseStick.isChecked;
            m_shipControls.MousestickMode = m_chkMouseStick.isChecked;
            Global.LocalPlayerSystem.InvertedAxis = m_chkInvertY.isChecked;

            // Slider value times the bound, e.g. 0.25 times 40 gives RotSens.x 10.
            float mouseSensX = MaxMouseSensX * m_sldMouseSensX.sliderValue;
            m_shipControls.RotSens.x = mouseSensX;

            float mouseSensY = MaxMouseSensY * m_sldMouseSensY.sliderValue;
            m_shipControls.RotSens.y = mouseSensY;

            AudioSourceController.MasterVolume = m_sldMasterVolume.sliderValue;
            AudioSourceController.MusicVolume = m_sldMusicVolume.sliderValue;
            AudioSourceController.SoundsVolume = m_sldSoundsVolume.sliderValue;

            ControlsInput.CustomInputsManager.ControlsHaveBeenChanged = true;
        }
        // Waits one frame before saving. The PlayerPrefs writes below still run when
        // m_shipControls is null.
        yield return null;
        // Saves the controller's current volumes, which the volume callbacks have already set from
        // the sliders.
        PlayerPrefs.SetFloat("MasterVolume", AudioSourceController.MasterVolume);
        PlayerPrefs.SetFloat("MusicVolume", AudioSourceController.MusicVolume);
        PlayerPrefs.SetFloat("SoundsVolume", AudioSourceController.SoundsVolume);
        PlayerPrefs.Save();

        if (DatabaseManager.ApplyPreferences())
        {
            if (!InGameOptions)
                Global.MessageBox.Show("Preferences were registered");
        }
        else
        {
            if (!InGameOptions)
                Global.MessageBox.Show("Could not register preference.\n They are applied, but will be reseted next time you log in.");
        }
    }

    /// <summary>
    /// Only the MasterVolume key gates reading all three values, and ApplyPrefs writes the three
    /// together.
    /// </summary>
    public static void LoadAudioOptions()
    {
        if (PlayerPrefs.HasKey("MasterVolume"))
        {
            float _value = PlayerPrefs.GetFloat("MasterVolume");
            AudioSourceController.MasterVolume = _value;
            _value = PlayerPrefs.GetFloat("MusicVolume");
            AudioSourceController.MusicVolume = _value;
            _value = PlayerPrefs.GetFloat("SoundsVolume");
            AudioSourceController.SoundsVolume = _value;
        }
        else
        {
            float _value = 0.8f;
            AudioSourceController.SoundsVolume = _value;
            AudioSourceController.MusicVolume = _value;
            AudioSourceController.MasterVolume = _value;
        }
    }


    #region Callbacks
    private void OnInvertMouseYChange(bool _checked)
    {
        m_prefHasChanged = true;
    }

    private void OnMouseSensXChange(float _sliderValue)
    {
        m_prefHasChanged = true;
        float _newValue = MaxMouseSensX * _sliderValue;
        // The "00.0" format pads and keeps one decimal, e.g. 0.1 times 40 gives "04.0".
        m_lblMouseSensXValue.text = _newValue.ToString("00.0");
    }

    private void OnMouseSensYChange(float _sliderValue)
    {
        m_prefHasChanged = true;
        float _newValue = MaxMouseSensY * _sliderValue;
        m_lblMouseSensYValue.text = _newValue.ToString();
    }

    private void OnMouseManoeuverChange(bool _checked)
    {
        m_prefHasChanged = true;
    }

    private void OnMouseStickChange(bool _checked)
    {
        m_prefHasChanged = true;
    }

    private void OnMasterVolumeChange(float _sliderValue)
    {
        m_prefHasChanged = true;
        // The int cast truncates, e.g. 0.756 gives 75.6 and the label shows "75".
        m_lblMasterVolumeValue.text = ((int)(_sliderValue * VOLUME_DISPLAY_MULT)).ToString();
        // The new volume is heard at once; persisting it waits for ApplyPrefs.
        AudioSourceController.MasterVolume = _sliderValue;
    }

    private void OnMusicVolumeChange(float _sliderValue)
    {
        m_prefHasChanged = true;
        m_lblMusicVolumeValue.text = ((int)(_sliderValue * VOLUME_DISPLAY_MULT)).ToString();
        AudioSourceController.MusicVolume = _sliderValue;
    }

    private void OnSoundsVolumeChange(float _sliderValue)
    {
        m_prefHasChanged = true;
        m_lblSoundsVolumeValue.text = ((int)(_sliderValue * VOLUME_DISPLAY_MULT)).ToString();
        AudioSourceController.SoundsVolume = _sliderValue;
    }


    #endregion
    #region Buttons Pressed
    private void ApplyPressed()
    {
        // If nothing changed, Apply does nothing. Clearing the flag means the next hide will not
        // force a reload.
        if (m_prefHasChanged)
            StartCoroutine(ApplyPrefs());
        m_prefHasChanged = false;
    }

    private void ShowKeyBindingsWindow()
    {
        NGUITools.SetActive(m_keyBindingWindow.gameObject, true);
    }
    #endregion
}
