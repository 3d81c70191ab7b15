/*
 * Maps a fixed list of ship and menu actions onto input bindings held by custom_inputs components,
 * one per control profile, and answers gameplay queries through whichever component is current.
 * InitControlsInput must run first. It collects the components under Global.use, gives each the
 * action count and the flag lists, deactivates them, builds empty main and alt binding arrays for
 * every profile, and fills each component with the preset matching its child order. LoadKeybinds
 * then overlays bindings stored in PlayerPrefs onto those components, or writes the presets out on
 * first run, and activates the saved profile. After bindings are edited, CurrentProfileHasChanged
 * copies the active component back into the profile arrays so that SaveKeybinds can persist them.
 */
using UnityEngine;

public class ControlsInput 
{
	/// <summary>
	/// These values double as preset indices: InitControlsInput casts each manager's position to
	/// this enum, so the first child component gets MOUSE, the second GAMEPAD, and so on, while
	/// LAST matches no preset case.
	/// </summary>
	public enum ControllerType
	{
		MOUSE,
		GAMEPAD,
		JOYSTICK,
		JOYSTICK_Z,
		LAST
	}
	/// <summary>
	/// Display names indexed by ControllerType; there are four entries, so LAST has no name.
	/// </summary>
	public static string[] PresetName  = new string[]
	{
		"Mouse&Keyboard",
		"Gamepad",
		"Joystick",
		"Joystick with Z axis"
	};

	/// <summary>
	/// Each value indexes the per-profile binding arrays and ACTION_STRINGS, and COUNT (23) sizes
	/// those arrays and sets the field count per half in SaveKeybinds; since stored strings are
	/// positional, inserting a value shifts how every later action in saved data is read back.
	/// </summary>
	public enum Action
	{
		FIRE_MAIN,
		FIRE_SECONDARY,
		ACTIVE_SPECIES,
		ACTIVE_ADD_ON,
		SWITCH_WING_WEAPON,
		PURGE,
		SPECIAL_LOCK,
		UP_SPEED,
		DOWN_SPEED,
		BOOST,
		YAW_LEFT,
		YAW_RIGHT,
		ROL_LEFT,
		ROL_RIGHT,
		PIT_UP,
		PIT_DOWN,
		DEFAULT_MANOEUVER,
		FORWARD_MANOEUVER,
		BACK_MANOEUVER,
		LEFT_MANOEUVER,
		RIGHT_MANOEUVER,
		LAUNCH_DOCK,
		SKIP_TUTORIAL_STEP,
		COUNT
	};

	/// <summary>
	/// Labels in Action order, 23 entries matching COUNT; a new Action needs its label at the same
	/// position.
	/// </summary>
	public static string[] ACTION_STRINGS = 
	{
		"Fire Main Weapon",
		"Fire Wing Weapon",
		"Activate Species Ability",
		"Activate Add-On Ability",
		"Switch Wing Weapon",
		"Activate Purge",
		"Focus On Target",
		"Increase Speed",
		"Decrease Speed",
		"Boost",
		"Yaw Left",
		"Yaw Right",
		"Roll Left",
		"Roll Right",
		"Pitch Up",
		"Pitch Down",
		"Maneuver Button/Drift",
		"Dash Maneuver",
		"Stop Maneuver",
		"90° Left Turn Maneuver",
		"90° Right Turn Maneuver",
		"Launch from Dock",
		"Skip Tutorial Step"
	};


    /// <summary>
    /// Lists of Action indices handed unchanged to every manager's Init; what each list changes is
    /// decided inside custom_inputs, and m_forceConcurrent is empty so it passes no actions.
    /// </summary>
    static int[] m_invertedActions = { (int)Action.YAW_LEFT, (int)Action.ROL_LEFT, (int)Action.PIT_DOWN };
    static int[] m_allowDuplicated = { (int)Action.PURGE, (int)Action.BOOST, (int)Action.DEFAULT_MANOEUVER, (int)Action.FORWARD_MANOEUVER, (int)Action.BACK_MANOEUVER, (int)Action.LEFT_MANOEUVER, (int)Action.RIGHT_MANOEUVER, (int)Action.SKIP_TUTORIAL_STEP };
    static int[] m_stickyActions = { (int)Action.FORWARD_MANOEUVER, (int)Action.BACK_MANOEUVER, (int)Action.LEFT_MANOEUVER, (int)Action.RIGHT_MANOEUVER };
    static int[] m_forceConcurrent= {};
    static int[] m_menuOnly = { (int)Action.LAUNCH_DOCK };
    /// <summary>
    /// [profile, 0] holds main bindings and [profile, 1] alt bindings, each an array of COUNT
    /// AssignableInput; these are the copies that SaveKeybinds serializes and LoadKeybinds fills,
    /// separate from the live bindings inside each manager.
    /// </summary>
    static AssignableInput[,][] m_controlProfiles = new AssignableInput[MAX_PROFILE,2][];
    /// <summary>
    /// Filled by InitInputManager in child order; index i serves both as profile index and, during
    /// InitControlsInput, as ControllerType i.
    /// </summary>
    static custom_inputs[] m_customInputManagers;

	public static bool InvertAxis = false;

    /// <summary>
    /// Indexes both m_customInputManagers and m_controlProfiles; its manager is the one
    /// SetCurrentControlProfile leaves active.
    /// </summary>
    static int m_currentProfileIndex = 0;
    static bool m_hasBeenInitialized = false;

    /// <summary>
    /// Each manager is initialised and then deactivated, so none is active until
    /// SetCurrentControlProfile turns one on. The profile arrays are rebuilt with new
    /// AssignableInput objects on every call, so a repeated call discards whatever bindings they
    /// held.
    /// </summary>
    private static void InitInputManager()
    {
        m_customInputManagers = Global.use.gameObject.GetComponentsInChildren<custom_inputs>();
        for (int i = 0; i < m_customInputManagers.Length; ++i )
        {
            m_customInputManagers[i].Init((int)Action.COUNT, m_invertedActions, m_allowDuplicated, m_stickyActions, m_forceConcurrent, m_menuOnly);
            m_customInputManagers[i].gameObject.SetActive(false);
        }

        // Creates MAX_PROFILE × 2 arrays of COUNT entries, 4 × 2 × 23 = 184 objects, none left
        // null, so SetControlFromPrefs and ExportAssignableInputs can write into them directly.
        for(int i = 0; i < MAX_PROFILE; ++i)
        {
            for (int j = 0; j < m_controlProfiles.GetLength(1); ++j)
            {
                m_controlProfiles[i, j] = new AssignableInput[(int)Action.COUNT];
                for (int k = 0; k < (int)Action.COUNT; ++k)
                {
                    m_controlProfiles[i, j][k] = new AssignableInput();
                }
            }
        }
    }

    #region DefaultInputs

    /// <summary>
    /// Writes one preset binding per action through SetControl, then calls ResetAltInputs and
    /// DoneInitialized for every _inputMode, including LAST, which matches no case and so gets only
    /// those two calls. The ref parameter is never reassigned here.
    /// </summary>
    public static void ResetDefaultInputs(ref custom_inputs _inputManager, ControllerType _inputMode)
    {
        switch(_inputMode)
        {
            // Several keys serve more than one action in this preset: W for UP_SPEED, BOOST and
            // FORWARD_MANOEUVER; S, A and D for a speed or yaw action plus a manoeuvre; Space for
            // DEFAULT_MANOEUVER, LAUNCH_DOCK and SKIP_TUTORIAL_STEP. In each group every action
            // but at most one appears in m_allowDuplicated or m_menuOnly.
            case ControllerType.MOUSE:
            {
                _inputManager.SetControl((int)Action.FIRE_MAIN, KeyCode.Mouse0);
                _inputManager.SetControl((int)Action.FIRE_SECONDARY, KeyCode.Mouse1);
                _inputManager.SetControl((int)Action.ACTIVE_ADD_ON , KeyCode.E);
                _inputManager.SetControl((int)Action.ACTIVE_SPECIES , KeyCode.Q);
                _inputManager.SetControl((int)Action.PURGE, KeyCode.R);
                _inputManager.SetControl((int)Action.SPECIAL_LOCK, KeyCode.Tab);
                _inputManager.SetControl((int)Action.SWITCH_WING_WEAPON, KeyCode.Alpha1);
                _inputManager.SetControl((int)Action.UP_SPEED, KeyCode.W);
                _inputManager.SetControl((int)Action.DOWN_SPEED, KeyCode.S);
                _inputManager.SetControl((int)Action.BOOST,  KeyCode.W);
                _inputManager.SetControl((int)Action.YAW_LEFT, KeyCode.A);
                _inputManager.SetControl((int)Action.YAW_RIGHT, KeyCode.D);
                // Pitch and roll come from mouse movement rather than keys; IsMouseMovement
                // inspects only PIT_UP's binding, so its answer depends on this line.
                _inputManager.SetControl((int)Action.PIT_UP, custom_inputs.SpecialControls.MouseUp, false);
                _inputManager.SetControl((int)Action.PIT_DOWN, custom_inputs.SpecialControls.MouseDown, false);
                _inputManager.SetControl((int)Action.ROL_LEFT, custom_inputs.SpecialControls.MouseLeft, false);
                _inputManager.SetControl((int)Action.ROL_RIGHT, custom_inputs.SpecialControls.MouseRight, false);
                _inputManager.SetControl((int)Action.DEFAULT_MANOEUVER, KeyCode.Space);
                _inputManager.SetControl((int)Action.FORWARD_MANOEUVER, KeyCode.W);
                _inputManager.SetControl((int)Action.BACK_MANOEUVER, KeyCode.S);
                _inputManager.SetControl((int)Action.LEFT_MANOEUVER, KeyCode.A);
                _inputManager.SetControl((int)Action.RIGHT_MANOEUVER, KeyCode.D);
                _inputManager.SetControl((int)Action.LAUNCH_DOCK, KeyCode.Space);

                _inputManager.SetControl((int)Action.SKIP_TUTORIAL_STEP, KeyCode.Space);
                break;
            }
            // PURGE takes two buttons here through the KeyCode[] overload: button 7, which BOOST
            // and DEFAULT_MANOEUVER also use, and button 2, shared with SPECIAL_LOCK. UP_SPEED
            // sits on the Thruttle3 control and DOWN_SPEED on KeyCode.None, so speed comes from
            // the single control that ThruttlePosition and SpeedWithThrottle read.
            case ControllerType.JOYSTICK:
            {
                _inputManager.SetControl((int)Action.FIRE_MAIN, KeyCode.JoystickButton0);
                _inputManager.SetControl((int)Action.FIRE_SECONDARY, KeyCode.JoystickButton1);
                _inputManager.SetControl((int)Action.ACTIVE_ADD_ON, KeyCode.JoystickButton5); 
                _inputManager.SetControl((int)Action.ACTIVE_SPECIES, KeyCode.JoystickButton6);
                _inputManager.SetControl((int)Action.PURGE, new KeyCode[] { KeyCode.JoystickButton7, KeyCode.JoystickButton2 });
                _inputManager.SetControl((int)Action.SPECIAL_LOCK, KeyCode.JoystickButton2);
                _inputManager.SetControl((int)Action.SWITCH_WING_WEAPON, KeyCode.JoystickButton8);
                _inputManager.SetControl((int)Action.UP_SPEED , custom_inputs.SpecialControls.Thruttle3, false);
                _inputManager.SetControl((int)Action.DOWN_SPEED , KeyCode.None);
                _inputManager.SetControl((int)Action.BOOST, KeyCode.JoystickButton7);  
                _inputManager.SetControl((int)Action.YAW_LEFT, KeyCode.JoystickButton3);
                _inputManager.SetControl((int)Action.YAW_RIGHT, KeyCode.JoystickButton4);
                _inputManager.SetControl((int)Action.PIT_UP, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.PIT_DOWN, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.ROL_LEFT, custom_inputs.SpecialControls.JoystickLeft, false);
                _inputManager.SetControl((int)Action.ROL_RIGHT, custom_inputs.SpecialControls.JoystickRight, false);
                _inputManager.SetControl((int)Action.DEFAULT_MANOEUVER, KeyCode.JoystickButton7);
                // The four manoeuvre directions reuse the stick directions already bound to pitch
                // and roll.
                _inputManager.SetControl((int)Action.FORWARD_MANOEUVER, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.BACK_MANOEUVER, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.LEFT_MANOEUVER, custom_inputs.SpecialControls.JoystickLeft, false);
                _inputManager.SetControl((int)Action.RIGHT_MANOEUVER, custom_inputs.SpecialControls.JoystickRight, false);
                _inputManager.SetControl((int)Action.LAUNCH_DOCK, KeyCode.JoystickButton1);

                _inputManager.SetControl((int)Action.SKIP_TUTORIAL_STEP, KeyCode.JoystickButton1);
                break;
            }
            // Both fire actions use trigger controls; UP_SPEED and BOOST share JoyAxis5Pos, with
            // DOWN_SPEED on the opposite direction of that axis.
            case ControllerType.GAMEPAD:
            {
                _inputManager.SetControl((int)Action.FIRE_MAIN, custom_inputs.SpecialControls.RightTrigger, true);
                _inputManager.SetControl((int)Action.FIRE_SECONDARY, custom_inputs.SpecialControls.LeftTrigger, true);
                _inputManager.SetControl((int)Action.ACTIVE_ADD_ON, KeyCode.JoystickButton1);
                _inputManager.SetControl((int)Action.ACTIVE_SPECIES, KeyCode.JoystickButton2);
                _inputManager.SetControl((int)Action.PURGE, KeyCode.JoystickButton8);
                _inputManager.SetControl((int)Action.SPECIAL_LOCK, KeyCode.JoystickButton3);
                _inputManager.SetControl((int)Action.SWITCH_WING_WEAPON, KeyCode.JoystickButton9);
                _inputManager.SetControl((int)Action.UP_SPEED, custom_inputs.SpecialControls.JoyAxis5Pos, false);
                _inputManager.SetControl((int)Action.DOWN_SPEED, custom_inputs.SpecialControls.JoyAxis5Neg, false);
                _inputManager.SetControl((int)Action.BOOST, custom_inputs.SpecialControls.JoyAxis5Pos, false);
                _inputManager.SetControl((int)Action.YAW_LEFT, KeyCode.JoystickButton4);
                _inputManager.SetControl((int)Action.YAW_RIGHT, KeyCode.JoystickButton5);
                _inputManager.SetControl((int)Action.PIT_UP, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.PIT_DOWN, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.ROL_LEFT, custom_inputs.SpecialControls.JoystickLeft, false);
                _inputManager.SetControl((int)Action.ROL_RIGHT, custom_inputs.SpecialControls.JoystickRight, false);
                _inputManager.SetControl((int)Action.DEFAULT_MANOEUVER, KeyCode.JoystickButton0);
                _inputManager.SetControl((int)Action.FORWARD_MANOEUVER, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.BACK_MANOEUVER, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.LEFT_MANOEUVER, custom_inputs.SpecialControls.JoystickLeft, false);
                _inputManager.SetControl((int)Action.RIGHT_MANOEUVER, custom_inputs.SpecialControls.JoystickRight, false);
                _inputManager.SetControl((int)Action.LAUNCH_DOCK, KeyCode.JoystickButton0);

                _inputManager.SetControl((int)Action.SKIP_TUTORIAL_STEP, KeyCode.JoystickButton0);
                break;
            }
            // Yaw moves from buttons to both directions of axis 3 here, and the left and right
            // manoeuvres follow it there instead of the stick's left and right; speed sits on both
            // directions of axis 4.
            case ControllerType.JOYSTICK_Z:
            {
                _inputManager.SetControl((int)Action.FIRE_MAIN, KeyCode.JoystickButton0);
                _inputManager.SetControl((int)Action.FIRE_SECONDARY, KeyCode.JoystickButton1);
                _inputManager.SetControl((int)Action.ACTIVE_ADD_ON, KeyCode.JoystickButton11);
                _inputManager.SetControl((int)Action.ACTIVE_SPECIES, KeyCode.JoystickButton10);
                _inputManager.SetControl((int)Action.PURGE, KeyCode.JoystickButton6);
                _inputManager.SetControl((int)Action.SPECIAL_LOCK, KeyCode.JoystickButton2);
                _inputManager.SetControl((int)Action.SWITCH_WING_WEAPON, KeyCode.JoystickButton3);
                _inputManager.SetControl((int)Action.UP_SPEED, custom_inputs.SpecialControls.JoyAxis4Pos, false);
                _inputManager.SetControl((int)Action.DOWN_SPEED, custom_inputs.SpecialControls.JoyAxis4Neg, false);
                _inputManager.SetControl((int)Action.BOOST, KeyCode.JoystickButton7);
                _inputManager.SetControl((int)Action.YAW_LEFT, custom_inputs.SpecialControls.JoyAxis3Neg, false);
                _inputManager.SetControl((int)Action.YAW_RIGHT, custom_inputs.SpecialControls.JoyAxis3Pos, false);
                _inputManager.SetControl((int)Action.PIT_UP, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.PIT_DOWN, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.ROL_LEFT, custom_inputs.SpecialControls.JoystickLeft, false);
                _inputManager.SetControl((int)Action.ROL_RIGHT, custom_inputs.SpecialControls.JoystickRight, false);
                _inputManager.SetControl((int)Action.DEFAULT_MANOEUVER, KeyCode.JoystickButton7);
                _inputManager.SetControl((int)Action.FORWARD_MANOEUVER, custom_inputs.SpecialControls.JoystickUp, false);
                _inputManager.SetControl((int)Action.BACK_MANOEUVER, custom_inputs.SpecialControls.JoystickDown, false);
                _inputManager.SetControl((int)Action.LEFT_MANOEUVER, custom_inputs.SpecialControls.JoyAxis3Neg, false);
                _inputManager.SetControl((int)Action.RIGHT_MANOEUVER, custom_inputs.SpecialControls.JoyAxis3Pos, false);
                _inputManager.SetControl((int)Action.LAUNCH_DOCK, KeyCode.JoystickButton0);

                _inputManager.SetControl((int)Action.SKIP_TUTORIAL_STEP, KeyCode.JoystickButton0);
                break;
            }
        }

        _inputManager.ResetAltInputs();
        _inputManager.DoneInitialized();
    }

    /// <summary>
    /// Builds the managers only when none are cached, then resets each to the preset of its
    /// position: with four children, indices 0 to 3 get MOUSE, GAMEPAD, JOYSTICK and JOYSTICK_Z. A
    /// second call resets all live bindings to presets without touching m_controlProfiles.
    /// </summary>
    public static void InitControlsInput()
    {
        if (m_customInputManagers == null)
            InitInputManager();

        for (int i = 0; i < m_customInputManagers.Length; ++i )
        {
            ResetDefaultInputs(ref m_customInputManagers[i], (ControllerType)i);            
        }
    }

    #endregion
    #region Save/Load Keyinds

    /// <summary>
    /// Serialises each profile as its COUNT main entries joined by '*', then '~', then its alt
    /// entries joined the same way, under keys ProfileControl1 to ProfileControl4; with 23 actions
    /// each half holds 22 separators. It reads m_controlProfiles rather than the managers, so live
    /// edits must first be copied back with CurrentProfileHasChanged.
    /// </summary>
    public static void SaveKeybinds()
    {
        string result =  string.Empty;
        string main = string.Empty;
        string alt = string.Empty;
        for (int i = 0; i < MAX_PROFILE; ++i )
        {
            main = string.Empty;
            alt = string.Empty;
            for (int j = 0; j < (int)Action.COUNT; ++j)
            {
                // The separator goes only between entries: for j = 22, the last index, j < COUNT -
                // 1 is false and nothing is appended.
                main += m_controlProfiles[i, 0][j].ToString() + ((j < (int)Action.COUNT-1) ? "*" : string.Empty);
                alt += m_controlProfiles[i, 1][j].ToString() + ((j < (int)Action.COUNT - 1) ? "*" : string.Empty);
            }
            result = main + "~" + alt;
            PlayerPrefs.SetString("ProfileControl" + (i + 1).ToString(), result);
        }
        // Stored so that LoadKeybinds can restore the active profile.
        PlayerPrefs.SetInt("CurrentControlProfileIndex", m_currentProfileIndex);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Needs InitControlsInput first, since it indexes m_customInputManagers[i] for i from 0 to
    /// MAX_PROFILE - 1. For a stored profile, the parsed entries overwrite m_controlProfiles and
    /// are pushed into manager i. For a missing one, the manager's current bindings (the preset,
    /// right after InitControlsInput) are exported into m_controlProfiles, and everything is saved
    /// once after the loop.
    /// </summary>
    public static void LoadKeybinds()
    {
        bool shouldBeSaved = false;
        string prefString = string.Empty;
        string[] splitString = null;
        string main = string.Empty;
        string alt = string.Empty;
        string[] split = null;

        for (int i = 0; i < MAX_PROFILE; ++i )
        {
            prefString = PlayerPrefs.GetString("ProfileControl"+(i+1).ToString(), string.Empty);
            if (!string.IsNullOrEmpty(prefString))
            {
                // Only the first two pieces are used; a string with no '~' gives one piece, so the
                // alt half falls back to empty and logs an error while the main half still loads.
                splitString = prefString.Split('~');
                main = splitString[0];
                if (!string.IsNullOrEmpty(main))
                {
                    split = main.Split('*');

                    // Parsing is positional and bounded by both lengths: a stored half with 20
                    // fields updates actions 0 to 19 and leaves 20 to 22 as they were, and fields
                    // beyond COUNT are ignored.
                    for (int j = 0; j < (int)Action.COUNT && j < split.Length; ++j)
                    {
                        m_controlProfiles[i, 0][j].SetControlFromPrefs(split[j]);
                    }
                }
                else
                {
                    // Loading continues after this error; the alt half is still parsed and the
                    // manager still receives whatever m_controlProfiles already held for main.
                    Debug.LogError("Error in ProfileControl" + (i + 1).ToString() + " Main Inputs");
                }
                alt = splitString.Length > 1 ? splitString[1] : string.Empty;
                if (!string.IsNullOrEmpty(alt))
                {
                    split = alt.Split('*');

                    for (int j = 0; j < (int)Action.COUNT && j < split.Length; ++j)
                    {
                        m_controlProfiles[i, 1][j].SetControlFromPrefs(split[j]);
                    }
                }
                else
                {
                    Debug.LogError("Error in ProfileControl" + (i + 1).ToString() + " Alt Inputs");
                }
                // Pushes both halves into the live manager, including entries absent from the
                // string, which keep their earlier values.
                m_customInputManagers[i].CopyCustomInputsAssignableInputs(m_controlProfiles[i,0], m_controlProfiles[i, 1]);
            }
            else
            {
                Debug.Log("First Loading");
                shouldBeSaved = true;
                for (int j = 0; j < (int)Action.COUNT; ++j)
                {
                    m_customInputManagers[i].ExportAssignableInputs(m_controlProfiles[i, 0], m_controlProfiles[i, 1]);
                }
            }
        }

        // Writes every profile, including those just loaded, so the first run creates all keys in
        // one pass.
        if (shouldBeSaved)
            SaveKeybinds();

        // Falls back to profile 0 when no index was saved; passing true makes the newly active
        // manager take the profile bindings too. The stored value must lie within 0 to MAX_PROFILE
        // - 1, since it indexes the manager array directly.
        SetCurrentControlProfile(PlayerPrefs.GetInt("CurrentControlProfileIndex", 0), true);

    }
    #endregion

    /// <summary>
    /// Copies the active manager's live bindings into its profile arrays; call it after rebinding
    /// and before SaveKeybinds, or the saved data keeps the old bindings.
    /// </summary>
    public static void CurrentProfileHasChanged()
    {
        m_customInputManagers[m_currentProfileIndex].ExportAssignableInputs(m_controlProfiles[m_currentProfileIndex,0], m_controlProfiles[m_currentProfileIndex, 1]);
    }

    /// <summary>
    /// Deactivates the previously current manager's GameObject before switching and then activates
    /// the new one. With _changeInputs the profile arrays overwrite the manager's bindings; the
    /// CurrentProfileIndex setter passes false, so there the manager keeps its own live bindings.
    /// </summary>
    private static void SetCurrentControlProfile(int _profileIndex, bool _changeInputs = false)
    {
        m_customInputManagers[m_currentProfileIndex].gameObject.SetActive(false);
        m_currentProfileIndex = _profileIndex;
        m_customInputManagers[m_currentProfileIndex].gameObject.SetActive(true);

        if (_changeInputs)
        {
            m_customInputManagers[m_currentProfileIndex].CopyCustomInputsAssignableInputs(m_controlProfiles[m_currentProfileIndex, 0], m_controlProfiles[m_currentProfileIndex, 1]);
        }
    }
    #region ActionCalls

	/// <summary>
	/// Each query below reads one Action from the active manager through CustomInputsManager, using
	/// GetIsInput, GetIsInputDown, GetIsInputUp or GetAxisInput; the call chosen, not the binding,
	/// decides what kind of answer is returned.
	/// </summary>
	public static bool ActiveSpeciesAbility()
    {
        return CustomInputsManager.GetIsInput((int)Action.ACTIVE_SPECIES);
    }

	public static bool ActiveAddOnAbility()
    {
        return CustomInputsManager.GetIsInput((int)Action.ACTIVE_ADD_ON);
    }

	public static bool FireMainWeapon()
    {
        return CustomInputsManager.GetIsInput((int)Action.FIRE_MAIN);
    }

	public static bool FireWingWeapon()
    {
        return CustomInputsManager.GetIsInput((int)Action.FIRE_SECONDARY);
    }

	public static bool Purge()
    {
        return CustomInputsManager.GetIsInput((int)Action.PURGE);
    }

	public static bool SpecialLock()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.SPECIAL_LOCK);
    }
	
	/// <summary>
	/// UP_SPEED is read four ways: UpSpeed through GetIsInputDown, UpSpeedRelease through
	/// GetIsInputUp, UpSpeedHold through GetIsInput and ThruttlePosition through GetAxisInput;
	/// DOWN_SPEED has the first three.
	/// </summary>
	public static bool UpSpeedRelease()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.UP_SPEED);
    }

	public static bool UpSpeed()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.UP_SPEED);
    } 

	public static bool DownSpeed()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.DOWN_SPEED);
    }

	public static bool DownSpeedRelease()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.DOWN_SPEED);
    }

	public static bool UpSpeedHold()
    {
        return CustomInputsManager.GetIsInput((int)Action.UP_SPEED);
    }

	public static bool DownSpeedHold()
    {
        return CustomInputsManager.GetIsInput((int)Action.DOWN_SPEED);
    }

	/// <summary>
	/// Reads UP_SPEED as an axis value; the JOYSTICK preset binds it to Thruttle3, the others to an
	/// axis direction or, for MOUSE, the W key.
	/// </summary>
	public static  float ThruttlePosition()
    {
        return CustomInputsManager.GetAxisInput((int)Action.UP_SPEED);
    }

	public static  bool Boost()
    {
        return CustomInputsManager.GetIsInput((int)Action.BOOST);
    }

	/// <summary>
	/// Left and right are separate actions, each returning its own value; m_invertedActions lists
	/// YAW_LEFT, ROL_LEFT and PIT_DOWN, one of each pair, and is handed to the managers at Init.
	/// </summary>
	public static float YawLeft()
    {
        return CustomInputsManager.GetAxisInput((int)Action.YAW_LEFT);
    }

	public static float YawRight()
    {
        return CustomInputsManager.GetAxisInput((int)Action.YAW_RIGHT);
    }

	public static float RollLeft()
    {
        return CustomInputsManager.GetAxisInput((int)Action.ROL_LEFT);
    }

	public static float RollRight()
    {
        return CustomInputsManager.GetAxisInput((int)Action.ROL_RIGHT);
    }

	public static float PitchUp()
    {
        return CustomInputsManager.GetAxisInput((int)Action.PIT_UP);
    }
	
	public static float PitchDown()
    {
        return CustomInputsManager.GetAxisInput((int)Action.PIT_DOWN);
    }

    /// <summary>
    /// DEFAULT_MANOEUVER is read three ways: here through GetIsInput, by ActiveDefaultManoeuver
    /// through GetIsInputDown and by DefaultManoeuverReleased through GetIsInputUp.
    /// </summary>
    public static bool ActiveManoeuver()
    {
        return CustomInputsManager.GetIsInput((int)Action.DEFAULT_MANOEUVER);
    }

    public static bool DefaultManoeuverReleased()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.DEFAULT_MANOEUVER);
    }

    public static bool ActiveDefaultManoeuver()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.DEFAULT_MANOEUVER);
    }

    /// <summary>
    /// Each directional manoeuvre has a Down query and an Up query; these four actions are exactly
    /// the ones listed in m_stickyActions.
    /// </summary>
    public static bool ActiveManoeuverForward()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.FORWARD_MANOEUVER);
    }

    public static bool ActiveManoeuverForwardReleased()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.FORWARD_MANOEUVER);
    }

    public static bool ActiveManoeuverBack()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.BACK_MANOEUVER);
    }

    public static bool ActiveManoeuverBackReleased()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.BACK_MANOEUVER);
    }

    public static bool ActiveManoeuverLeft()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.LEFT_MANOEUVER);
    }

    public static bool ActiveManoeuverLeftReleased()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.LEFT_MANOEUVER);
    }

    public static bool ActiveManoeuverRight()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.RIGHT_MANOEUVER);
    }

    public static bool ActiveManoeuverRightReleased()
    {
        return CustomInputsManager.GetIsInputUp((int)Action.RIGHT_MANOEUVER);
    }

    public static bool SwitchWingWeapons()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.SWITCH_WING_WEAPON);
    }

    /// <summary>
    /// Reads LAUNCH_DOCK, the only action in m_menuOnly.
    /// </summary>
    public static bool StartPressed()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.LAUNCH_DOCK);
    }

    /// <summary>
    /// In all four presets SKIP_TUTORIAL_STEP has the same default binding as LAUNCH_DOCK.
    /// </summary>
    public static bool SkipStep()
    {
        return CustomInputsManager.GetIsInputDown((int)Action.SKIP_TUTORIAL_STEP);
    }

    #endregion

    #region CommonFunctions

    /// <summary>
    /// True when the active manager reports PIT_UP bound to mouse movement, as in the MOUSE preset;
    /// it inspects only that one action.
    /// </summary>
    public static bool IsMouseMovement
    {
        get { return m_customInputManagers[m_currentProfileIndex].IsMouseMovement((int)Action.PIT_UP); }
    }

    /// <summary>
    /// Asks the active manager whether UP_SPEED is a throttle control, as set in the JOYSTICK
    /// preset.
    /// </summary>
    public static bool SpeedWithThrottle
    {
        get { return m_customInputManagers[m_currentProfileIndex].IsThruttle((int)Action.UP_SPEED); }
    }

    #endregion

    /// <summary>
    /// Every action query passes through here. If the current slot is null, InitInputManager runs
    /// again, refetching the components and replacing every m_controlProfiles entry with a new
    /// AssignableInput. The array itself must already exist, so InitControlsInput has to have run.
    /// </summary>
    public static custom_inputs CustomInputsManager
    {
        get
        {
            if (m_customInputManagers[m_currentProfileIndex] == null)
                InitInputManager();
            return m_customInputManagers[m_currentProfileIndex];
        }
    }

    /// <summary>
    /// Setting switches the active manager without copying profile data into it; LoadKeybinds uses
    /// the copying path instead.
    /// </summary>
    public static int CurrentProfileIndex
    {
        get { return m_currentProfileIndex; }
        set { SetCurrentControlProfile(value); }
    }

    /// <summary>
    /// MAX_PROFILE sizes m_controlProfiles and bounds the save and load loops, giving keys
    /// ProfileControl1 to ProfileControl4; LoadKeybinds also expects at least this many managers.
    /// </summary>
    public const int MAX_PROFILE = 4;
    public const int MOUSE_LEFT_BUTTON = 0;
    public const int MOUSE_RIGHT_BUTTON = 1;
    public const int MOUSE_X = 13;
    public const int MOUSE_Y = 14;
    public const int MOUSE_WHEEL = 15;
    public const int MAIN_JOYSTICK_X = 1;
    public const int MAIN_JOYSTICK_Y = 2;
    public const int SECO_JOYSTICK_X = 3;
    public const int SECO_JOYSTICK_Y = 4;
    public const int XBOX_SECO_JOY_X = 4;
    public const int XBOX_SECO_JOY_Y = 5;

    public const int XBOX_LT = 9;
    public const int XBOX_RT = 10;
    public const int JOY_THRUTTLE = 11;
    public const int JOY_PRO_THRUTTLE = 12;
}
