/*
 * Completes its objective only after the watched target has received every damage type in
 * DTypesToReceive and has been destroyed. While types are still missing and the target's health is
 * at or below LifeTreshold, it keeps an entry on the target's absorb stack, rebuilding it whenever
 * another type arrives. Instances marked IsModel do no watching and serve as sources for CopyInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialUseWeapons : TutorialObjective
{
	public bool IsModel;
	public bool AllowFireWeapon;
	public DamageTypeManager.DamageTypes[] DTypesToReceive;
	public float LifeTreshold = 200;
	/// <summary>
	/// Runs parallel to DTypesToReceive by index; an entry turns true once that type is seen and
	/// never goes back.
	/// </summary>
	[SerializeField] private bool[] m_receivedDTypes;
	private bool m_allDamageReceived = false;
	private TargetableObject m_watchedTO;
	/// <summary>
	/// -1 means no absorb entry is currently registered on the target.
	/// </summary>
	private int m_absorbStackID = -1;

	public void Init(int _stepID)
	{
		base.Init(_stepID);
		InitWeapon();

		if (AllowFireWeapon)
			Global.TutorialManager.AllowFireWeapon = true;
	}

	private void InitWeapon()
	{
		if(m_receivedDTypes == null)
			m_receivedDTypes = new bool[DTypesToReceive.Length];
		if (!IsModel)
			m_watchedTO = GetComponent<TargetableObject>();
	}

	// Update is called once per frame
	private void Update ()
	{
		base.Update();

		if (!IsModel)
		{
			if (!m_isComplete)
			{
				m_allDamageReceived = true;
				for (int i = 0; i < m_receivedDTypes.Length; i++)
				{
					if (!m_receivedDTypes[i])
					{
						// A newly seen type removes the current absorb entry, so the block below
						// can re-add one that includes that type.
						m_receivedDTypes[i] = m_watchedTO.DTypeOrder.Contains((int)DTypesToReceive[i]);
						if (m_receivedDTypes[i])
						{
							m_watchedTO.RemoveObjectFromAbsorbStack(m_absorbStackID);
							m_absorbStackID = -1;
						}
					}
					m_allDamageReceived = m_allDamageReceived && m_receivedDTypes[i];
				}
			}

			if (m_allDamageReceived && m_absorbStackID != -1)
			{
				m_watchedTO.RemoveObjectFromAbsorbStack(m_absorbStackID);
				m_absorbStackID = -1;
			}

			// Example: with types {A, B}, A already received and health at 150 against the default
			// 200, an entry is added listing [A]. When B arrives, the entry is removed and not
			// added again, because every type has now been received.
			if (m_watchedTO.TargetHealth <= LifeTreshold && !m_allDamageReceived && m_absorbStackID == -1)
			{
				List<int> damageTypeInt = new List<int>();
				for (int i = 0; i < m_receivedDTypes.Length; i++)
				{
					if (m_receivedDTypes[i])
						damageTypeInt.Add((int)DTypesToReceive[i]);
				}
				m_absorbStackID = m_watchedTO.AddObjToAbsorbStack(this, 1, -1.0f, true, damageTypeInt.ToArray());
			}

			if (m_allDamageReceived && m_watchedTO.IsTargetDestroyed && !m_isComplete)
				Complete();
		}
	}

	/// <summary>
	/// Assigning the array shares the source's array object, and InitWeapon sizes the flags from it
	/// only if they are still null.
	/// </summary>
	public void CopyInfo(TutorialUseWeapons _from)
	{
		Step = _from.Step;
		DTypesToReceive = _from.DTypesToReceive;
		LifeTreshold = _from.LifeTreshold;
		InitWeapon();
	}
}
