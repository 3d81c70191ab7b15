/*
 * Lets the player edit key bindings on a scratch custom_inputs component attached to the same
 * object. Edits reach the global ControlsInput manager only through Apply or Accept. Start builds
 * one row per action, and on each enable Update copies the global bindings into the scratch copy
 * once the global manager reports it has initialized. Rows call StartKeyCapture, SelectKeybind and
 * SetSpecialInput, and Update watches for the end of a capture to refresh the affected rows.
 * HideWindow clears any selection or running capture before deactivating the window.
 */
using UnityEngine;

public class KeyBindingWindow : MonoBehaviour 
{

	public Transform KeybindListViewElementPrefab;
	
	public bool Applied = false;

	private UIGrid 					m_keybindGrid;
	private KeybindListViewElement[] m_keybindElements;

	private custom_inputs 			m_tempInputs;

	private UIPopupList 			m_ddProfiles;
	private UIPopupList 			m_ddControllerType;

	private bool 					m_captureWasActive = false;
	private bool					m_initialized 	= false;

	private bool					m_hided = false;
	private	bool					m_loadKeybinds = true;


	private void Awake()
	{
		m_tempInputs 	= GetComponent<custom_inputs>();

		m_keybindGrid 	= transform.Find("KeyList/Display/Grid").GetComponent<UIGrid>();

		m_ddProfiles	= transform.Find("KeyList/Top/ddProfiles").GetComponent<UIPopupList>();
		m_ddControllerType = transform.Find("KeyList/Top/ddControllers").GetComponent<UIPopupList>();
		// The dropdown is filled with preset names, and Apply and ResetToDefaultBindings cast its
		// selected index to ControllerType, so the preset order must match that enum.
		m_ddControllerType.SetContent(ControlsInput.PresetName);
	}
	
	private void Start()
	{
		Transform newKeybindElement = null;
		m_keybindElements = m_keybindGrid.GetComponentsInChildren<KeybindListViewElement>();
		
		// Existing children are reused. Resizing to 23 drops any extras and pads with nulls, which
		// the loop fills from the prefab, so row i always matches ControlsInput.ACTION_STRINGS[i].
		if (m_keybindElements.Length != 23)
			System.Array.Resize(ref m_keybindElements, 23);
		
		for (int i = 0; i < m_keybindElements.Length; i++) 
		{
			if(m_keybindElements[i] == null)
			{
				newKeybindElement = (Transform) Instantiate(KeybindListViewElementPrefab);
				m_keybindElements[i] = newKeybindElement.GetComponent<KeybindListViewElement>();
			}
			
			m_keybindElements[i].transform.parent = m_keybindGrid.transform;
			m_keybindElements[i].transform.ResetLocal();
			
			m_keybindElements[i].Init(this, i, ControlsInput.ACTION_STRINGS[i]);
		}
		
		m_keybindGrid.Reposition();

		m_initialized = true;
		HideWindow();
	}
	
	private void Update()
	{
		if(m_initialized)
		{
			// This runs once per enable, because OnEnable sets m_loadKeybinds. The flag stays set
			// until the global manager exists and has initialized, so bindings are never copied
			// from a manager that is not ready.
			if(m_loadKeybinds && ControlsInput.CustomInputsManager != null && ControlsInput.CustomInputsManager.HasBeenInitialized)
			{
				m_ddProfiles.SetSelectedIndex(ControlsInput.CurrentProfileIndex);
				RefreshKeybinds(true);
				m_loadKeybinds = false;
			}

			// Capture ends inside custom_inputs, so the window detects the change from active to
			// inactive itself. Labels are refreshed only when a key was actually captured.
			if(m_captureWasActive && !m_tempInputs.IsCaptureActive)
			{
				StopKeyCapture();
				
				if(m_tempInputs.IsKeyCaptured)
					UpdateDisplay();
			}
		}
	}

	private void UpdateDisplay()
	{
		if(!m_tempInputs.IsAltKeyCapture)
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].SetKey1(m_tempInputs.GetMainInputString(m_tempInputs.CurrentControlCaptureID));
		else
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].SetKey2(m_tempInputs.GetAltInputString(m_tempInputs.CurrentControlCaptureID));
		
		// When the new input already belonged to another control, DuplicatedControlID names it.
		// That row's main label is refreshed, and the marker is reset to -1 so it is handled only
		// once.
		if(m_tempInputs.DuplicatedControlID != -1)
		{
			m_keybindElements[m_tempInputs.DuplicatedControlID].SetKey1(m_tempInputs.GetMainInputString(m_tempInputs.DuplicatedControlID));
			m_tempInputs.DuplicatedControlID = -1;
		}
	}

	private void StopKeyCapture()
	{
		m_captureWasActive = false;
		NetworkLoadLevel.ReleaseKeyboard();
		
		Global.Loading.Hide();
	}

	private void RefreshKeybinds(bool _loadFromControlInputs = false)
	{
		if(_loadFromControlInputs)
			m_tempInputs.CopyCustomIntputs(ControlsInput.CustomInputsManager);

		string m_mainString = string.Empty;
		string m_altString = string.Empty;

		for (int i = 0; i < m_keybindElements.Length; i++)
		{
			m_mainString 	= m_tempInputs.GetMainInputString(i);
			m_altString 	= m_tempInputs.GetAltInputString(i);
			
			m_keybindElements[i].SetKeyBind(m_mainString, m_altString);
		}
	}

	public void StartKeyCapture(int _controlID, bool _isAltKey)
	{
		NetworkLoadLevel.LockKeyboard();
		// The loading overlay doubles as the capture prompt. StopKeyCapture hides it again and
		// releases the keyboard.
		Global.Loading.Show("Press any key...\n (ESC to Cancel capture, Backspace to unbind)");
		
		m_tempInputs.StartKeyCapture(_controlID, _isAltKey);
		m_captureWasActive = true;
	}

	public void SelectKeybind(int _controlID, bool _isAltKey)
	{
		if(m_tempInputs.CurrentControlCaptureID != -1)
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].StickyButton(m_tempInputs.IsAltKeyCapture, false);
		
		m_tempInputs.CurrentControlCaptureID = _controlID;
		m_tempInputs.IsAltKeyCapture = _isAltKey;
		
		m_keybindElements[m_tempInputs.CurrentControlCaptureID].StickyButton(m_tempInputs.IsAltKeyCapture, true);
	}

	public void SetSpecialInput(int _controlID, bool _isAltKey, int _specialInput)
	{
		if(m_tempInputs.CurrentControlCaptureID != -1)
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].StickyButton(m_tempInputs.IsAltKeyCapture, false);
		
		m_tempInputs.CurrentControlCaptureID = _controlID;
		m_tempInputs.IsAltKeyCapture = _isAltKey;

		// Special inputs are assigned directly, without a capture. The returned ID of any control
		// that already held this input is kept for UpdateDisplay.
		m_tempInputs.DuplicatedControlID = m_tempInputs.SetControl(_controlID, (custom_inputs.SpecialControls) _specialInput, false);

		if(m_tempInputs.CurrentControlCaptureID != -1)
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].StickyButton(m_tempInputs.IsAltKeyCapture, true);

		UpdateDisplay();
	}

	#region Override
	private void OnEnable()
	{
		m_hided = false;
		m_loadKeybinds = true;
	}
	
	private void OnDisable()
	{
		// HideWindow sets m_hided before deactivating, so the OnDisable it triggers does not run
		// it again. This branch runs only when the window is disabled some other way, and the this
		// check skips a destroyed component.
		if(this && !m_hided)
			HideWindow();
	}
	#endregion

	private void ResetToDefaultBindings()
	{
		ControlsInput.ResetDefaultInputs(ref m_tempInputs, (ControlsInput.ControllerType) m_ddControllerType.GetSelectedIndex());
		RefreshKeybinds();
	}
	
	private void Accept()
	{
		Apply();
		HideWindow();
	}
	
	private void Apply()
	{
		Global.LocalPlayerSystem.Controller = (ControlsInput.ControllerType) m_ddControllerType.GetSelectedIndex();

		ControlsInput.CustomInputsManager.CopyCustomIntputs(m_tempInputs);
		ControlsInput.CurrentProfileHasChanged();

		ControlsInput.SaveKeybinds();
	}
	
	private void OnProfileIndexChanged(string _profileName)
	{
		int index = m_ddProfiles.GetSelectedIndex();

		// Selection changes are ignored while the initial load is pending, since that load sets
		// the dropdown and copies the bindings itself. An unchanged index does not reload, so
		// unsaved edits are kept.
		if(!m_loadKeybinds && ControlsInput.CurrentProfileIndex != index)
		{
			ControlsInput.CurrentProfileIndex = index;
			RefreshKeybinds(true);
		}
	}
	
	public void HideWindow()
	{
		m_hided = true;
		if(m_tempInputs.CurrentControlCaptureID != -1)
			m_keybindElements[m_tempInputs.CurrentControlCaptureID].StickyButton(m_tempInputs.IsAltKeyCapture, false);
		
		m_tempInputs.CurrentControlCaptureID = -1;
		if(m_tempInputs.IsCaptureActive)
		{
			m_tempInputs.StopKeyCapture();
			StopKeyCapture();
		}
		
		NGUITools.SetActive(gameObject, false);
	}

	#region Property
	public bool IsDisplayed
	{
		get 
		{
			return !m_hided;
		}
	}
	#endregion
}
