/*
 * Holds one rebindable control, either a chord of keys or a named input axis (joystick, throttle
 * or mouse movement), and turns it into held, pressed, released and analog values each frame.
 * Callers set the binding with SetControl or SetControlFromPrefs, then call UpdateInputs and
 * UpdateStickTimer every frame before reading the properties. A key binding is muted while any
 * input in ConcurrentInputs reports held, so the update order of bindings decides which value is
 * seen. ToString and SetControlFromPrefs share one semicolon-separated format.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AssignableInput
{
	public enum AxisTypes
	{
		None = 0,
		Joystick,
		Thruttle,
		MouseMovement
	}

	private const string JOYSTICK_EMPTY = "#";

	/// <summary>
	/// Value an axis reading must exceed to count as held: 0 for key bindings, the mouse dead zone
	/// for mouse movement, and AxisPress for the other axes.
	/// </summary>
	private float AXIS_THRESHOLD;
	private AxisTypes m_axisType = global::AssignableInput.AxisTypes.None;
	private List<AssignableInput> m_concurrentInputs = new List<AssignableInput>();
	
	private List<KeyCode> m_keyCombinations = new List<KeyCode>();
	private string m_inputString = string.Empty;
	private string m_joystickString = string.Empty;

	/// <summary>
	/// Edge latches for axes: m_tempJoyDown is armed below AxisUnpress and spent on the first frame
	/// above the threshold; m_tempJoyUp is set above the threshold and spent on the first frame
	/// back below AxisUnpress.
	/// </summary>
	private bool m_tempJoyDown;
	private bool m_tempJoyUp;

	private bool m_allowDuplicate;
	private bool m_forceConcurrent;
	private bool m_useAbs;
	private bool m_isSticky;
	/// <summary>
	/// Seconds that IsInputDown stays true after a press on a sticky binding; only UpdateStickTimer
	/// counts it down.
	/// </summary>
	private float m_stickTimer;

	private bool m_isInput;
	private bool m_isInputDown;
	private bool m_isInputUp;
	private float m_axisInput;
	private bool m_isInverted;

	// Defaults
	public AssignableInput()
	{
		Init(false,false,false,false);
	}

	public AssignableInput(bool _allowDuplicate, bool _inverted, bool _sticky, bool _forceConcurrent)
	{
		Init(_allowDuplicate, _inverted, _sticky, _forceConcurrent);
	}

	public void Init(bool _allowDuplicate, bool _inverted, bool _sticky, bool _forceConcurrent)
	{
		m_allowDuplicate = _allowDuplicate;
		m_isInverted = _inverted;
		m_isSticky = _sticky;
		m_forceConcurrent = _forceConcurrent;
	}

	/// <summary>
	/// Copies settings and keys into this instance's own list, but not ConcurrentInputs or the
	/// current held, pressed and timer state.
	/// </summary>
	public void CopyFrom(AssignableInput _from)
	{
		Init(_from.m_allowDuplicate, _from.m_isInverted, _from.m_isSticky, _from.m_forceConcurrent);

		m_keyCombinations.Clear();
		m_keyCombinations.AddRange(_from.m_keyCombinations.ToArray());
		m_axisType = _from.m_axisType;
		m_joystickString = _from.m_joystickString;
		m_inputString = _from.m_inputString;
		m_useAbs = _from.m_useAbs;
		m_allowDuplicate = _from.m_allowDuplicate;
		AXIS_THRESHOLD =_from.AXIS_THRESHOLD;
	}

	public void SetAllowDupe(bool _allowDupe)
	{
		m_allowDuplicate = _allowDupe;
	}

	public void SetInverted(bool _inverted)
	{
		m_isInverted = _inverted;
	}

	public void SetSticky(bool _sticky)
	{
		m_isSticky = _sticky;
	}

	public void SetForceConcurrent(bool _force)
	{
		m_forceConcurrent = _force;
	}

	public void UpdateStickTimer()
	{
		if(m_stickTimer > 0)
			m_stickTimer -= Time.deltaTime;
	}

	public void UpdateInputs()
	{
		bool overAll = false;
		bool overAllDown = false;
		bool overAllUp = false;
		// Negative readings are stored in AxisInput as 0 unless the binding is a throttle, so -0.5
		// becomes 0 on a joystick but stays -0.5 on a throttle; m_useAbs turns it into 0.5 only
		// for the threshold tests.
		float loopThrough = 0;

		if(!IsAxis)
			UpdateKeyInputs(ref overAll, ref overAllDown, ref overAllUp);

		// Joystick input axis
		loopThrough = IsAxis ? Input.GetAxis(m_joystickString) : overAll.ToInt();

		// Axis input seperate from threshold
		if(loopThrough >= 0 || IsThruttle)
			m_axisInput = loopThrough;
		else if(!IsThruttle)
			m_axisInput = 0;

		// If absolute values are used (Throtlle)
		if(m_useAbs)
			loopThrough = Mathf.Abs(loopThrough);

		// Input
		if(overAll || (IsAxis && loopThrough > AXIS_THRESHOLD))
			SetIsInput(true);
		else
			SetIsInput(false);
		
		// Down
		if(overAllDown)
			SetIsInputDown(true);
		else
			SetIsInputDown(false);
		
		// While the axis is above the threshold, IsInputDown is true only on the frame that spends
		// the armed latch, and the latch is re-armed below AxisUnpress, so holding the stick gives
		// one press.
		if(IsAxis && loopThrough > AXIS_THRESHOLD)
		{
			if(!m_tempJoyDown)
				SetIsInputDown(false);
			
			if(m_tempJoyDown)
			{
				SetIsInputDown(true);
				m_tempJoyDown = false;
			}
		}
		
		// Make isInputDown correct value for 1 frame, until Joy movement.
		if(!m_tempJoyDown && IsAxis && loopThrough < custom_inputs.use.AxisUnpress)
		{
			SetIsInputDown(false);
			m_tempJoyDown = true;
		}
		
		// Up
		if(overAllUp)
			SetIsInputUp(true);
		else
			SetIsInputUp(false);
		
		// Crossing the threshold sets m_tempJoyUp with IsInputUp false; the first frame below
		// AxisUnpress afterwards reports IsInputUp once and clears it.
		if(IsAxis && loopThrough > AXIS_THRESHOLD)
		{
			if(m_tempJoyUp)
				SetIsInputUp(false);
			else
			{
				SetIsInputUp(false);
				m_tempJoyUp = true;
			}
		}
		
		// Make isInputUp correct value for 1 frame, until Joy movement.
		if(m_tempJoyUp && IsAxis && loopThrough < custom_inputs.use.AxisUnpress)
		{
			SetIsInputUp(true);
			m_tempJoyUp = false;
		}
	}

	/// <summary>
	/// With no keys, all three flags are false. Held means every key is held. Pressed means every
	/// key but the last is held and the last goes down this frame. Released means any key went up
	/// this frame. All three are false while a concurrent input is held, as of its last update.
	/// </summary>
	private void UpdateKeyInputs(ref bool _overAllInput, ref bool _overAllInputDown, ref bool _overAllInputUp)
	{
		// These inputs take precedence over this one, so this one is set to false
		bool concurrentIsInput = false;
		for(int i = 0; i < m_concurrentInputs.Count; i++)
			concurrentIsInput = concurrentIsInput || m_concurrentInputs[i].IsInput;
		 
		// Default to true and combinations are ANDing
		_overAllInput = m_keyCombinations.Count > 0;
		_overAllInputDown = m_keyCombinations.Count > 0;
		_overAllInputUp = false;
		
		// Run through key combinations
		for(int i = 0; i < m_keyCombinations.Count; i++)
		{
			_overAllInput =  !concurrentIsInput && _overAllInput && Input.GetKey(m_keyCombinations[i]);
			_overAllInputDown = !concurrentIsInput && ( i < m_keyCombinations.Count - 1 ? _overAllInputDown && Input.GetKey(m_keyCombinations[i]) : _overAllInputDown && Input.GetKeyDown(m_keyCombinations[i]));
			_overAllInputUp = !concurrentIsInput && (_overAllInputUp || Input.GetKeyUp(m_keyCombinations[i]));
		}
	}

	/// <summary>
	/// Fields are the axis type, the integer KeyCode values joined by ':' (empty for axis
	/// bindings), the input name and the joystick name, then the inverted, duplicate, absolute,
	/// concurrent and sticky flags.
	/// </summary>
	public override string ToString()
	{
		string additional = string.Empty;
		additional += m_axisType.ToString() + ";";
		if(m_axisType == AxisTypes.None)
			// Write the keycombination
			for(int i = 0; i < m_keyCombinations.Count; i++)
				additional += ((int)m_keyCombinations[i]).ToString() + (i < m_keyCombinations.Count - 1 ? ":" : string.Empty);
		
		additional += ";";
		additional += m_inputString + ";";
		additional += m_joystickString + ";";
		additional += m_isInverted.ToString() + ";";
		additional += m_allowDuplicate.ToString() + ";";
		additional += m_useAbs.ToString() + ";";
		additional += m_forceConcurrent.ToString() + ";";
		additional += m_isSticky.ToString();

		return additional;
	}

	/// <summary>
	/// Fields are read by position. A short string leaves later fields unchanged, extra fields are
	/// ignored, and an empty key field keeps the old keys. The Parse calls throw on text they
	/// cannot read.
	/// </summary>
	public void SetControlFromPrefs(string _prefString)
	{
		string[] perm = _prefString.Split(';');
		string[] keyCons = null;
		for(int i = 0; i < perm.Length; i++)
		{
			switch(i)
			{
			case 0:
				m_axisType = (AxisTypes)Enum.Parse(typeof(AxisTypes), perm[0]);
				AXIS_THRESHOLD = !IsAxis ? 0f : IsMouseMovement ? custom_inputs.use.MouseDeltaDeadZone : custom_inputs.use.AxisPress;
				break;

			case 1:
				if(string.IsNullOrEmpty(perm[1]))
					continue;
				m_keyCombinations.Clear();

				keyCons = perm[1].Split(':');
				for(int j = 0; j < keyCons.Length; j++)
					m_keyCombinations.Add((KeyCode)int.Parse(keyCons[j]));
				break;

			case 2:
				m_inputString = perm[2];
				break;

			case 3:
				m_joystickString = perm[3];
				break;

			case 4:
				m_isInverted = bool.Parse(perm[4]);
				break;

			case 5:
				m_allowDuplicate = bool.Parse(perm[5]);
				break;

			case 6:
				m_useAbs = bool.Parse(perm[6]);
				break;

			case 7:
				m_forceConcurrent = bool.Parse(perm[7]);

				break;
			case 8:
				m_isSticky = bool.Parse(perm[8]);
				break;
			}
		}
	}

	public void SetControl(string _controlString, KeyCode[] _keys)
	{
		m_inputString = _controlString;
		m_axisType = AxisTypes.None;
		AXIS_THRESHOLD = 0f;

		// Clear then add -- Basic concern
		m_keyCombinations.Clear();
		m_keyCombinations.AddRange(_keys);
		m_joystickString = JOYSTICK_EMPTY;
		m_useAbs = false;
		ResetInput();
	}

	/// <summary>
	/// The key list ends up empty here, because adding an empty array adds nothing.
	/// </summary>
	public void SetControl(string _controlString, string _joystickString, bool _useAbs = false, AxisTypes _axisType = AxisTypes.Joystick)
	{
		m_inputString = _controlString;
		m_axisType = _axisType;
		AXIS_THRESHOLD = IsMouseMovement ? custom_inputs.use.MouseDeltaDeadZone : custom_inputs.use.AxisPress;

		m_keyCombinations.Clear();
		m_keyCombinations.AddRange(new KeyCode[]{});
		m_joystickString = _joystickString;
		m_useAbs = _useAbs;
		ResetInput();
	}

	/// <summary>
	/// Returns true if any key is shared with the other binding; the loop stops at the first shared
	/// key and logs it.
	/// </summary>
	public bool CompareConcurrentInputs(AssignableInput _concurrent)
	{
		bool overallCompare = false;

		for(int i = 0; i < m_keyCombinations.Count && overallCompare == false; i++)
			if(overallCompare = _concurrent.m_keyCombinations.Contains(m_keyCombinations[i]))
				Debug.Log(m_inputString + m_keyCombinations[i].ToString());

		return overallCompare;
	}

	public void ResetInput()
	{
		m_isInput = false;
		m_isInputDown = false;
		m_isInputUp = false;

		m_stickTimer = 0f;
		m_axisInput = 0f;
	}

	private void SetIsInput(bool _input)
	{
		m_isInput = _input;
	}

	/// <summary>
	/// Each true press restarts the timer, at StickTime for sticky bindings and at 0 otherwise.
	/// </summary>
	private void SetIsInputDown(bool _inputDown)
	{
		m_isInputDown = _inputDown;

		if(m_isInputDown)
			m_stickTimer = m_isSticky ? custom_inputs.use.StickTime : 0;
	}

	private void SetIsInputUp(bool _inputUp)
	{
		m_isInputUp = _inputUp;
	}



	public List<AssignableInput> ConcurrentInputs
	{
		get { return m_concurrentInputs; }
		set { m_concurrentInputs = value; }
	}

	public string InputString
	{
		get { return m_inputString; }
	}

	public bool AllowDupe
	{
		get { return m_allowDuplicate; }
	}

	public bool ForceConcurrent
	{
		get { return m_forceConcurrent; }
	}

	public bool IsAxis
	{
		get { return m_axisType != AxisTypes.None; }
	}

	public bool IsJoystick
	{
		get { return m_axisType == AxisTypes.Joystick; }
	}

	public bool IsMouseMovement
	{
		get { return m_axisType == AxisTypes.MouseMovement; }
	}

	public bool IsThruttle
	{
		get { return m_axisType == AxisTypes.Thruttle; }
	}

	public bool IsInput
	{
		get { return m_isInput; }
	}

	public bool IsInputDown
	{
		get { return m_isInputDown || m_stickTimer > 0; }
	}

	public bool IsInputUp
	{
		get { return m_isInputUp; }
	}

	public float AxisInput
	{
		get { return !m_isInverted ? m_axisInput : -m_axisInput; }
	}

	public int KeyComplexityLevel
	{
		get { return m_keyCombinations.Count; }
	}
}
