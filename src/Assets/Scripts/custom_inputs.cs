/*
 * Keeps a main and an alternate binding for each control ID, updates them every frame and answers
 * queries by combining the two. Init builds the arrays from lists of flagged control IDs, and
 * DoneInitialized is called once bindings are loaded so the concurrency links and update order
 * match the bound keys. SetControl and key capture rebind one input and may unbind the clashing
 * main input of another control. While a capture is active, Update polls only for the new binding
 * and no input is updated. The copy methods move bindings between instances through CopyFrom and
 * then rebuild the concurrency links.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==============================================================
// Attached : one per controller profile under Global (ControlsInput) and on the KeyBindingWindow (temp copy)
// Description : Holds the main and alternate AssignableInput of every ControlsInput.Action,
//               updates them each frame and captures new bindings for the key binding window
//==============================================================
public class custom_inputs : MonoBehaviour
{
	// Special controls are read as Input axes named after the value (e.g. "MouseUp", "JoystickDown"),
	// each positive in its direction. MouseLeft..MouseDown are 2..5 (KeybindListViewElement.m_specialKeyIndex)
	public enum SpecialControls
	{
		LeftTrigger,
		RightTrigger,
		MouseLeft,
		MouseRight,
		MouseUp,
		MouseDown,
		JoystickUp,
		JoystickDown,
		JoystickLeft,
		JoystickRight,
		JoyAxis3Neg,
		JoyAxis3Pos,
		JoyAxis4Neg,
		JoyAxis4Pos,
		JoyAxis5Neg,
		JoyAxis5Pos,
		Thruttle3
	}

	/// <summary>
	/// Set by Awake or Init only while empty, and cleared by OnDestroy only when it is this
	/// instance, so the first live instance keeps it.
	/// </summary>
	public static custom_inputs use;

	/// <summary>
	/// During key capture a joystick axis counts as pressed once Input.GetAxis goes above this
	/// value.
	/// </summary>
	public float AxisPress = 0.5f;
	public float AxisUnpress = 0.2f;
	public float MouseDeltaDeadZone = 0.1f;
	public float StickTime = 0.2f;

	private AssignableInput[] m_mainInputs = new AssignableInput[0];
	private AssignableInput[] m_altInputs = new AssignableInput[0];
	/// <summary>
	/// Main and alternate inputs together, sorted by descending KeyComplexityLevel and rebuilt by
	/// RefreshConcurrentInputs; empty before Init, so Update then does nothing.
	/// </summary>
	private AssignableInput[] m_updateOrder = new AssignableInput[0];
	/// <summary>
	/// Indexed by control ID; RemoveDuplicate only treats two controls as clashing when their flags
	/// here are equal.
	/// </summary>
	private bool[] m_menuOnly = new bool[0];

	/// <summary>
	/// -1 means no control is selected, and UpdateKeyCapture then stops the capture at once.
	/// </summary>
	private int m_currentControlCaptureID = -1;
	/// <summary>
	/// ID of the control whose main binding the last capture cleared, or -1.
	/// </summary>
	private int m_duplicatedControlID = -1;
	private bool m_isAltKeyCapture;
	private bool m_isCaptureActive;
	private bool m_isKeyCaptured;
	private bool m_controlsHaveBeenChanged;
	private bool m_hasBeenInitialized;

	private void Awake()
	{
		if (use == null)
			use = this;
	}

	private void OnDestroy()
	{
		if (use == this)
			use = null;
	}

	private void Update()
	{
		// While capturing, no input is updated, so they keep their last frame's state.
		if (m_isCaptureActive)
		{
			UpdateKeyCapture();
			return;
		}

		// Combinations first, so the inputs they take precedence over see this frame's state
		for (int i = 0; i < m_updateOrder.Length; ++i)
		{
			m_updateOrder[i].UpdateStickTimer();
			m_updateOrder[i].UpdateInputs();
		}
	}

	/// <summary>
	/// Each flag array lists control IDs and is searched with Array.IndexOf, so order and repeats
	/// do not matter, IDs outside 0 to _count-1 are ignored, and none of the arrays may be null.
	/// Example: _count 3 and _inverted {1} make both inputs of control 1 inverted and nothing else.
	/// </summary>
	public void Init(int _count, int[] _inverted, int[] _allowDuplicated, int[] _sticky, int[] _forceConcurrent, int[] _menuOnly)
	{
		if (use == null)
			use = this;

		m_mainInputs = new AssignableInput[_count];
		m_altInputs = new AssignableInput[_count];
		m_menuOnly = new bool[_count];

		for (int i = 0; i < _count; ++i)
		{
			bool allowDupe = Array.IndexOf(_allowDuplicated, i) != -1;
			bool inverted = Array.IndexOf(_inverted, i) != -1;
			bool sticky = Array.IndexOf(_sticky, i) != -1;
			bool forceConcurrent = Array.IndexOf(_forceConcurrent, i) != -1;

			m_mainInputs[i] = new AssignableInput(allowDupe, inverted, sticky, forceConcurrent);
			m_altInputs[i] = new AssignableInput(allowDupe, inverted, sticky, forceConcurrent);
			m_menuOnly[i] = Array.IndexOf(_menuOnly, i) != -1;
		}
		// Rebuilds m_updateOrder from the new objects; otherwise Update would keep iterating the
		// old inputs.
		RefreshConcurrentInputs();
	}

	/// <summary>
	/// Concurrency depends on the bound keys, so it is recomputed here after bindings are loaded.
	/// </summary>
	public void DoneInitialized()
	{
		RefreshConcurrentInputs();
		m_controlsHaveBeenChanged = true;
		m_hasBeenInitialized = true;
	}

	#region Set controls

	public int SetControl(int _controlID, KeyCode _key)
	{
		return SetControl(_controlID, new KeyCode[] { _key });
	}

	// Keys pressed together; KeyCode.None (or no key) unbinds
	public int SetControl(int _controlID, KeyCode[] _keys)
	{
		List<KeyCode> keys = new List<KeyCode>(_keys);
		keys.RemoveAll(k => k == KeyCode.None);

		string keyString = keys.Count > 0 ? string.Join(" + ", keys.ConvertAll(k => k.ToString()).ToArray()) : KeyCode.None.ToString();
		AssignableInput input = m_mainInputs[_controlID];
		input.SetControl(keyString, keys.ToArray());

		return RemoveDuplicate(_controlID, input);
	}

	// Goes to the alternate input when this control is the one selected for an alt capture (KeyBindingWindow.SetSpecialInput)
	public int SetControl(int _controlID, SpecialControls _special, bool _useAbs)
	{
		AssignableInput.AxisTypes axisType = AssignableInput.AxisTypes.Joystick;
		// MouseLeft to MouseDown become mouse movement, Thruttle3 becomes a throttle, and every
		// other value is a joystick axis.
		if (_special >= SpecialControls.MouseLeft && _special <= SpecialControls.MouseDown)
			axisType = AssignableInput.AxisTypes.MouseMovement;
		else if (_special == SpecialControls.Thruttle3)
			axisType = AssignableInput.AxisTypes.Thruttle;

		// The alternate input is chosen only for the exact control of an alt capture; any other ID
		// goes to its main input even during that capture.
		AssignableInput input = (m_isAltKeyCapture && _controlID == m_currentControlCaptureID) ? m_altInputs[_controlID] : m_mainInputs[_controlID];
		input.SetControl(SpecialControlString(_special), _special.ToString(), _useAbs, axisType);

		return RemoveDuplicate(_controlID, input);
	}

	public void ResetAltInputs()
	{
		for (int i = 0; i < m_altInputs.Length; ++i)
			m_altInputs[i].SetControl(KeyCode.None.ToString(), new KeyCode[0]);

		m_controlsHaveBeenChanged = true;
	}

	// Unbinds the main input of another control bound the same way, unless one of them allows duplicates
	// or only one of them is used in menus. Returns that control's ID, or -1
	private int RemoveDuplicate(int _controlID, AssignableInput _input)
	{
		m_controlsHaveBeenChanged = true;

		// An unbound input never counts as a duplicate, so clearing one control does not clear
		// every other unbound one.
		if (_input.AllowDupe || _input.InputString == KeyCode.None.ToString())
			return -1;

		for (int i = 0; i < m_mainInputs.Length; ++i)
		{
			if (i != _controlID && !m_mainInputs[i].AllowDupe && m_menuOnly[i] == m_menuOnly[_controlID]
				&& m_mainInputs[i].InputString == _input.InputString)
			{
				m_mainInputs[i].SetControl(KeyCode.None.ToString(), new KeyCode[0]);
				return i;
			}
		}
		return -1;
	}

	// An input gives way to the inputs of other controls that share one of its keys and have more keys (or are forced)
	private void RefreshConcurrentInputs()
	{
		List<AssignableInput> all = new List<AssignableInput>(m_mainInputs);
		all.AddRange(m_altInputs);
		int count = m_mainInputs.Length;

		for (int i = 0; i < all.Count; ++i)
		{
			all[i].ConcurrentInputs.Clear();
			for (int j = 0; j < all.Count; ++j)
			{
				if (j % count != i % count && (all[j].KeyComplexityLevel > all[i].KeyComplexityLevel || (all[j].ForceConcurrent && !all[i].ForceConcurrent))
					&& all[i].CompareConcurrentInputs(all[j]))
				{
					all[i].ConcurrentInputs.Add(all[j]);
				}
			}
		}

		// List.Sort is not stable, so the order among equal complexities is not fixed.
		all.Sort((a, b) => b.KeyComplexityLevel.CompareTo(a.KeyComplexityLevel));
		m_updateOrder = all.ToArray();
	}

	#endregion

	#region Inputs

	public float GetAxisInput(int _controlID)
	{
		float main = m_mainInputs[_controlID].AxisInput;
		float alt = m_altInputs[_controlID].AxisInput;
		// The value with the larger magnitude wins, and ties go to main. Example: main 0.3 and alt
		// -0.8 return -0.8.
		return Mathf.Abs(alt) > Mathf.Abs(main) ? alt : main;
	}

	public bool GetIsInput(int _controlID)
	{
		return m_mainInputs[_controlID].IsInput || m_altInputs[_controlID].IsInput;
	}

	public bool GetIsInputDown(int _controlID)
	{
		return m_mainInputs[_controlID].IsInputDown || m_altInputs[_controlID].IsInputDown;
	}

	public bool GetIsInputUp(int _controlID)
	{
		return m_mainInputs[_controlID].IsInputUp || m_altInputs[_controlID].IsInputUp;
	}

	public bool IsMouseMovement(int _controlID)
	{
		return m_mainInputs[_controlID].IsMouseMovement || m_altInputs[_controlID].IsMouseMovement;
	}

	public bool IsThruttle(int _controlID)
	{
		return m_mainInputs[_controlID].IsThruttle || m_altInputs[_controlID].IsThruttle;
	}

	public string GetMainInputString(int _controlID)
	{
		return m_mainInputs[_controlID].InputString;
	}

	public string GetAltInputString(int _controlID)
	{
		return m_altInputs[_controlID].InputString;
	}

	// "MouseUp" -> "Mouse Up", "JoyAxis3Neg" -> "Joy Axis 3 Neg" (the key binding list shows "Mouse Up"...)
	private static string SpecialControlString(SpecialControls _special)
	{
		string name = _special.ToString();
		string result = name.Substring(0, 1);
		for (int i = 1; i < name.Length; ++i)
		{
			// A space goes before each capital and before the first digit of a run, so "Thruttle3"
			// becomes "Thruttle 3".
			if (char.IsUpper(name[i]) || (char.IsDigit(name[i]) && !char.IsDigit(name[i - 1])))
				result += " ";
			result += name[i];
		}
		return result;
	}

	#endregion

	#region Copy

	/// <summary>
	/// Writes into the caller's elements through CopyFrom, so both arrays must already hold at
	/// least as many objects as this instance.
	/// </summary>
	public void ExportAssignableInputs(AssignableInput[] _mainInputs, AssignableInput[] _altInputs)
	{
		for (int i = 0; i < m_mainInputs.Length; ++i)
		{
			_mainInputs[i].CopyFrom(m_mainInputs[i]);
			_altInputs[i].CopyFrom(m_altInputs[i]);
		}
	}

	public void CopyCustomInputsAssignableInputs(AssignableInput[] _mainInputs, AssignableInput[] _altInputs)
	{
		for (int i = 0; i < m_mainInputs.Length; ++i)
		{
			m_mainInputs[i].CopyFrom(_mainInputs[i]);
			m_altInputs[i].CopyFrom(_altInputs[i]);
		}
		// The bindings changed, so the concurrency links and the update order are rebuilt.
		RefreshConcurrentInputs();
		m_controlsHaveBeenChanged = true;
	}

	public void CopyCustomIntputs(custom_inputs _from)
	{
		// Arrays are reallocated only when the counts differ; otherwise the existing objects are
		// overwritten in place. Capture state is not copied.
		if (m_mainInputs.Length != _from.m_mainInputs.Length)
		{
			m_mainInputs = new AssignableInput[_from.m_mainInputs.Length];
			m_altInputs = new AssignableInput[_from.m_altInputs.Length];
			for (int i = 0; i < m_mainInputs.Length; ++i)
			{
				m_mainInputs[i] = new AssignableInput();
				m_altInputs[i] = new AssignableInput();
			}
		}
		// Cloned so that later changes to the source flags do not reach this instance.
		m_menuOnly = (bool[])_from.m_menuOnly.Clone();

		CopyCustomInputsAssignableInputs(_from.m_mainInputs, _from.m_altInputs);
		m_hasBeenInitialized = _from.m_hasBeenInitialized;
	}

	#endregion

	#region Key capture

	/// <summary>
	/// Resets the previous result; Update then routes to UpdateKeyCapture each frame until a
	/// binding is captured or the capture is stopped.
	/// </summary>
	public void StartKeyCapture(int _controlID, bool _isAltKey)
	{
		m_currentControlCaptureID = _controlID;
		m_isAltKeyCapture = _isAltKey;
		m_duplicatedControlID = -1;
		m_isKeyCaptured = false;
		m_isCaptureActive = true;
	}

	public void StopKeyCapture()
	{
		// IsKeyCaptured stays false, which tells a cancelled capture apart from a captured one.
		m_isCaptureActive = false;
	}

	// ESC cancels, Backspace unbinds, any other key or joystick axis becomes the binding
	private void UpdateKeyCapture()
	{
		// Escape and Backspace are checked before the key scan, so neither can be bound this way.
		if (m_currentControlCaptureID == -1 || Input.GetKeyDown(KeyCode.Escape))
		{
			StopKeyCapture();
			return;
		}

		AssignableInput input = m_isAltKeyCapture ? m_altInputs[m_currentControlCaptureID] : m_mainInputs[m_currentControlCaptureID];

		if (Input.GetKeyDown(KeyCode.Backspace))
		{
			input.SetControl(KeyCode.None.ToString(), new KeyCode[0]);
			CaptureDone(-1);
			return;
		}

		// The whole KeyCode enum is scanned each frame and the first pressed key in enum order
		// wins; a capture binds a single key, and combinations only come through SetControl with
		// an array.
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
		{
			if (key != KeyCode.None && Input.GetKeyDown(key))
			{
				input.SetControl(key.ToString(), new KeyCode[] { key });
				CaptureDone(RemoveDuplicate(m_currentControlCaptureID, input));
				return;
			}
		}

		// Mouse movements are chosen from the list, not captured
		foreach (SpecialControls special in Enum.GetValues(typeof(SpecialControls)))
		{
			// The special SetControl overload picks the alternate input here too, because the ID
			// passed is the capture's own.
			if ((special < SpecialControls.MouseLeft || special > SpecialControls.MouseDown) && Input.GetAxis(special.ToString()) > AxisPress)
			{
				CaptureDone(SetControl(m_currentControlCaptureID, special, false));
				return;
			}
		}
	}

	private void CaptureDone(int _duplicatedControlID)
	{
		m_duplicatedControlID = _duplicatedControlID;
		m_isKeyCaptured = true;
		m_isCaptureActive = false;
		m_controlsHaveBeenChanged = true;
	}

	#endregion

	#region Properties

	public int CurrentControlCaptureID
	{
		get { return m_currentControlCaptureID; }
		set { m_currentControlCaptureID = value; }
	}

	public int DuplicatedControlID
	{
		get { return m_duplicatedControlID; }
		set { m_duplicatedControlID = value; }
	}

	public bool IsAltKeyCapture
	{
		get { return m_isAltKeyCapture; }
		set { m_isAltKeyCapture = value; }
	}

	/// <summary>
	/// Set by every rebinding and never cleared inside this class; the setter lets a reader reset
	/// it.
	/// </summary>
	public bool ControlsHaveBeenChanged
	{
		get { return m_controlsHaveBeenChanged; }
		set { m_controlsHaveBeenChanged = value; }
	}

	public bool IsCaptureActive { get { return m_isCaptureActive; } }
	public bool IsKeyCaptured { get { return m_isKeyCaptured; } }
	public bool HasBeenInitialized { get { return m_hasBeenInitialized; } }

	#endregion
}
