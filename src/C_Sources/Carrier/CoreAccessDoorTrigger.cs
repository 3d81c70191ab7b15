/*
 * Opens the core access doors while any collider is in the child trigger, and keeps them open for
 * StayOpenTime after the last one leaves. Shortly before closing, it enables the
 * CoreAccessCloseDoorCollision collider. m_openTimer moves between 0 and 1 at 1/OpenTime per
 * second and places the male and female doors along local x.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoreAccessDoorTrigger : MonoBehaviour
{
	/// <summary>
	/// x is the male door's open offset and y the female door's.
	/// </summary>
	private Vector2 OPEN_DOOR_POS = new Vector2(-15f, 13f);

	public float StayOpenTime = 2f;

	public float OpenTime = 0.5f;

	private float m_stayOpenTimer;

	private float m_openTimer;

	/// <summary>
	/// A HashSet, so a collider that enters twice counts once, and one exit removes it.
	/// </summary>
	private HashSet<Collider> m_colliderInTrigger = new HashSet<Collider>();

	private bool m_closingSequenceStarded;

	private Transform m_femaleDoor;

	private Transform m_maleDoor;

	private CoreAccessCloseDoorCollision m_closeDoorCollision;

	private bool m_animating;

	private void Awake()
	{
		m_closeDoorCollision = base.transform.Find("CloseDoorDetector").GetComponent<CoreAccessCloseDoorCollision>();
		m_femaleDoor = base.transform.Find("Female");
		m_maleDoor = base.transform.Find("Male");
	}

	private void Start()
	{
		m_closeDoorCollision.collider.enabled = false;
	}

	private void Update()
	{
		if (!m_animating)
		{
			return;
		}
		m_stayOpenTimer = ((m_stayOpenTimer > 0f) ? (m_stayOpenTimer - Time.deltaTime) : 0f);
		// The close collider is disabled once the doors are fully shut with nothing inside. With
		// StayOpenTime 2, it is enabled 1.5 s after the last exit, and the doors then take 0.5 s
		// to close.
		if (m_closingSequenceStarded && !IsTriggered && m_openTimer == 0f)
		{
			m_closeDoorCollision.collider.enabled = false;
			m_closingSequenceStarded = false;
		}
		else if (m_closingSequenceStarded && m_stayOpenTimer <= 0.5f)
		{
			m_closeDoorCollision.collider.enabled = true;
		}
		m_openTimer += (IsTriggered ? (Time.deltaTime / OpenTime) : (-(Time.deltaTime / OpenTime)));
		m_openTimer = Mathf.Clamp(m_openTimer, 0f, 1f);
		Vector3 zero = Vector3.zero;
		zero.x = Mathf.Lerp(0f, OPEN_DOOR_POS.x, m_openTimer);
		m_maleDoor.transform.localPosition = zero;
		zero.x = Mathf.Lerp(0f, OPEN_DOOR_POS.y, m_openTimer);
		m_femaleDoor.transform.localPosition = zero;
		// Update stops animating only when fully closed, until AddCollider sets the flag again.
		if (m_openTimer == 0f)
		{
			m_animating = false;
		}
	}

	private void StartClosingSequence()
	{
		m_stayOpenTimer = StayOpenTime;
		m_closingSequenceStarded = true;
	}

	public void AddCollider(Collider _collider)
	{
		if (m_closeDoorCollision.collider.enabled)
		{
			m_closeDoorCollision.collider.enabled = true;
		}
		m_colliderInTrigger.Add(_collider);
		m_animating = true;
	}

	public void RemoveCollider(Collider _collider)
	{
		m_colliderInTrigger.Remove(_collider);
		if (m_colliderInTrigger.Count == 0)
		{
			StartClosingSequence();
		}
	}

	public bool IsTriggered => m_colliderInTrigger.Count > 0 || m_stayOpenTimer > 0f;
}
