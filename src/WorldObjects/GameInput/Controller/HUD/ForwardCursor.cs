/*
 * Every frame, places this cursor at the screen point 10 units ahead of the local player's current
 * ship, and the sibling "DamageCursorSmall" at the point 130 units ahead. Both become local
 * positions measured from the screen centre. Pulse passes through to the small cursor's Pulsator.
 */
using UnityEngine;

public class ForwardCursor : MonoBehaviour
{
	private Transform m_target;

	private Camera m_camera;

	private Transform m_smallCursor;

	private Pulsator m_smallPulsator;

	private void Start()
	{
		m_camera = Global.MainCamera.camera;
		m_smallCursor = base.transform.parent.Find("DamageCursorSmall");
		m_smallPulsator = m_smallCursor.GetComponent<Pulsator>();
	}

	private void Update()
	{
		// Retargets whenever the player changes ship; when there is no ship, the last target is
		// kept.
		if (ConnectedShipList.LocalPlayer.PlayerCurrentShip != null && m_target != ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform)
		{
			m_target = ConnectedShipList.LocalPlayer.PlayerCurrentShip.transform;
		}
		if (!(m_target == null))
		{
			Vector3 screenCenter = new Vector2((float)Screen.width * 0.5f, (float)Screen.height * 0.5f);
			base.transform.localPosition = m_camera.WorldToScreenPoint(m_target.transform.position + m_target.transform.forward * 10f) - screenCenter;
			m_smallCursor.transform.localPosition = m_camera.WorldToScreenPoint(m_target.transform.position + m_target.transform.forward * 130f) - screenCenter;
		}
	}

	public void Pulse()
	{
		m_smallPulsator.Pulse();
	}
}
