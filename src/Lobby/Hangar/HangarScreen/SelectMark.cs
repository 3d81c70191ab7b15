/*
 * A clickable mark inside a hangar part list item that shows its equipped state and tells single
 * clicks from double clicks; Init must set the mark number and owning item before any click.
 */
using UnityEngine;

public class SelectMark : UIButtonClickEvent
{
	public int Mark;

	private HangarPartListViewItem m_parent;

	private UISprite m_equipedUnpressed;

	private UISprite m_equipedPressed;

	private bool m_doubleClicked;

	private float m_newClickTime;

	private bool m_isEquiped;

	public float DoubleClickDelay = 0.4f;

	private float m_doubleClickStartTime = -1f;

	private void Awake()
	{
		base.Awake();
		Transform transform = base.transform.Find("EquipedPressed");
		if (transform)
		{
			m_equipedPressed = transform.GetComponent<UISprite>();
			m_equipedPressed.gameObject.SetActive(false);
		}
		transform = base.transform.Find("EquipedUnpressed");
		if (transform)
		{
			m_equipedUnpressed = transform.GetComponent<UISprite>();
			m_equipedUnpressed.gameObject.SetActive(false);
		}
	}

	public void Init(int _mark, HangarPartListViewItem _parent)
	{
		Mark = _mark;
		m_parent = _parent;
	}

	public void SetEquiped(bool _equiped)
	{
		m_isEquiped = _equiped;
		m_equipedPressed.gameObject.SetActive(_equiped);
	}

	protected override void Press(bool _pressed)
	{
		m_isPressed = _pressed;
		if (m_unpressedEffect)
		{
			// At rest, an unequipped mark shows the plain unpressed effect and an equipped one
			// shows the equipped-unpressed sprite instead.
			m_unpressedEffect.gameObject.SetActive(!_pressed && !m_isEquiped);
		}
		if (m_equipedUnpressed)
		{
			m_equipedUnpressed.gameObject.SetActive(!_pressed && m_isEquiped);
		}
	}

	protected override void OnClick()
	{
		base.OnClick();
		m_newClickTime = Time.time;
		// The window runs from the click that opened it and a double click does not restart it, so
		// clicks at 1.0 and 1.3 s make a double while a third at 1.5 s opens a new window.
		if (m_newClickTime - m_doubleClickStartTime < DoubleClickDelay)
		{
			m_doubleClicked = true;
		}
		else
		{
			m_doubleClickStartTime = m_newClickTime;
		}
		if (m_doubleClicked)
		{
			Global.HangarMenu.DoubleClickedMark();
			m_doubleClicked = false;
		}
		else
		{
			m_parent.SelectMark(Mark);
		}
	}
}
