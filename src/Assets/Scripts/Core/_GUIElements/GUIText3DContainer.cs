using UnityEngine;

//==============================================================
// Attached : text fields of the menus (login, register, text box window, network debugging panel)
// Description : A text field shown on the TextMesh / UILabel of the object, typed into while focused.
//               Every typed change is sent to EventReceiver.FunctionName(string)
//==============================================================
public class GUIText3DContainer : MonoBehaviour
{
	public const char PASSWORD_CHAR = '*';

	public GameObject EventReceiver;
	public string FunctionName = string.Empty;
	public bool IsPassword = false;

	private static GUIText3DContainer m_focusedField;

	private string m_value = string.Empty;
	private bool m_display = true;
	private TextMesh m_textMesh;
	private UILabel m_label;

	private void Awake()
	{
		m_textMesh = GetComponentInChildren<TextMesh>();
		m_label = GetComponentInChildren<UILabel>();
		RefreshText();
	}

	private void Update()
	{
		if (m_focusedField == this && m_display && Input.inputString != string.Empty)
		{
			string oldValue = m_value;
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (m_value.Length > 0)
						m_value = m_value.Substring(0, m_value.Length - 1);
				}
				else if (!char.IsControl(c))
				{
					m_value += c;
				}
			}

			if (m_value != oldValue)
			{
				RefreshText();
				if (EventReceiver)
					EventReceiver.SendMessage(FunctionName, m_value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	// Clicked (NGUI click or mouse click on the collider)
	private void OnClick()
	{
		Focus();
	}

	private void OnMouseUpAsButton()
	{
		Focus();
	}

	private void OnDisable()
	{
		if (m_focusedField == this)
			m_focusedField = null;
	}

	public string GetValue()
	{
		return m_value;
	}

	public void SetValue(string _value)
	{
		SetValue(_value, IsPassword);
	}

	public void SetValue(string _value, bool _isPassword)
	{
		m_value = _value != null ? _value : string.Empty;
		IsPassword = _isPassword;
		RefreshText();
	}

	public void ResetField()
	{
		m_value = string.Empty;
		RefreshText();
	}

	public void Focus()
	{
		m_focusedField = this;
	}

	private void RefreshText()
	{
		string shownText = !m_display ? string.Empty : (IsPassword ? new string(PASSWORD_CHAR, m_value.Length) : m_value);

		if (m_textMesh)
			m_textMesh.text = shownText;
		if (m_label)
			m_label.text = shownText;
	}

	// A hidden field shows nothing and takes no typing
	public bool Display
	{
		get { return m_display; }
		set
		{
			m_display = value;
			RefreshText();
		}
	}
}
