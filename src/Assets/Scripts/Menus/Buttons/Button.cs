using System;
using UnityEngine;

//==============================================================
// Attached : 3D menu buttons (with a collider), reactions are ButtonReaction components
// Description : Raises Click and sends FunctionName to EventReceiver (e.g. PartSlot.ButtonPressed,
//               PartDetails.BuyButtonPressed) when clicked (mouse released over its collider) while enabled.
//               Shows its state (disabled, selected, hover) with its renderer color and its text on a TextMesh child
//==============================================================
public class Button : MonoBehaviour
{
	public GameObject EventReceiver;
	public string FunctionName = string.Empty;

	public Color NormalColor = Color.white;
	public Color HoverColor = Color.yellow;
	public Color SelectedColor = Color.green;
	public Color DisabledColor = Color.gray;

	public event EventHandler Click;

	private bool m_selected;
	private bool m_sticky;
	private bool m_enabled = true;
	private bool m_isMouseHover;
	private string m_text = string.Empty;
	private TextMesh m_textMesh;

	protected virtual void Awake()
	{
		m_textMesh = GetComponentInChildren<TextMesh>();
		if (m_textMesh && m_text != string.Empty)
			m_textMesh.text = m_text;
		UpdateVisual();
	}

	private void OnMouseEnter()
	{
		IsMouseHover = true;
	}

	private void OnMouseExit()
	{
		IsMouseHover = false;
	}

	// A sticky button stays selected once clicked
	private void OnMouseUpAsButton()
	{
		if (m_enabled)
		{
			if (m_sticky)
				Selected = true;

			if (Click != null)
				Click(this, EventArgs.Empty);

			if (EventReceiver)
				EventReceiver.SendMessage(FunctionName, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void UpdateVisual()
	{
		if (renderer)
			renderer.material.color = !m_enabled ? DisabledColor : (m_selected ? SelectedColor : (m_isMouseHover ? HoverColor : NormalColor));
	}

	public bool Selected
	{
		get { return m_selected; }
		set { m_selected = value; UpdateVisual(); }
	}

	public bool Sticky
	{
		get { return m_sticky; }
		set { m_sticky = value; }
	}

	public bool Enabled
	{
		get { return m_enabled; }
		set { m_enabled = value; UpdateVisual(); }
	}

	public bool IsMouseHover
	{
		get { return m_isMouseHover; }
		set { m_isMouseHover = value; UpdateVisual(); }
	}

	public string Text
	{
		get { return m_textMesh ? m_textMesh.text : m_text; }
		set
		{
			m_text = value;
			if (m_textMesh)
				m_textMesh.text = value;
		}
	}
}
