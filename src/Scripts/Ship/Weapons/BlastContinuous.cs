/*
 * Repeats the inherited one-shot blast. After Activate, Update calls ExecuteBlast every FireRate
 * seconds at the origin's current position. It stops on Stop, or when the living timer runs out if
 * the living time is above zero. With FollowOwner, the origin is the owner's transform, so pulses
 * follow it.
 */
using UnityEngine;

public class BlastContinuous : Blast
{
	public bool FollowOwner;
	public float FireRate;
	protected float m_firerateTimer;
	protected float m_livingTime;
	protected float m_livingTimer;

	protected bool Started;
	protected int m_ownerTargetID;
	protected Transform m_blastOrigin;

	private void Start()
	{
		m_firerateTimer = FireRate;
	}

	private void Update()
	{
		if(Started)
		{
			// A living time of 0 means the blast pulses until Stop is called.
			if(m_livingTime == 0 || (m_livingTime > 0 && m_livingTimer > 0))
			{
				if(m_firerateTimer >= FireRate)
				{
					// Subtracting rather than zeroing keeps the overshoot. For example, FireRate
					// 0.5 and a timer of 0.52 leave 0.02 toward the next pulse; at most one pulse
					// fires per frame.
					m_firerateTimer -= FireRate;
					ExecuteBlast(m_ownerTargetID, m_blastOrigin.position);
				}
				if(m_firerateTimer < FireRate)
				{
					m_firerateTimer += Time.deltaTime;
				}
				m_livingTimer -= Time.deltaTime;
			}
			else if(Started && m_livingTime > 0 && m_livingTimer <= 0)
			{
				Stop();
			}
		}
	}

	protected override void AffectTarget(TargetableObject _target)
	{
		if(!UseParentWeaponEffect || m_parentWeapon != null)
		{
			foreach(WeaponEffect curEffect in UseParentWeaponEffect ? m_parentWeapon.EffectList : m_effectList)
			{
				// Effects receive FireRate as their second argument, where the one-shot base
				// passes 0.
				curEffect.Affect(_target, FireRate);
			}
		}
		else
		{
			Debug.LogError("Should use parent weapon effects, but no parent weapon specified");
		}
		m_alreadyHitTargets.Add(_target);
	}

	public override void Activate(int _ownerTargetID, Vector3 _position)
	{
		if(m_blastFX)
		{
			m_blastFX.SetActive(true);
		}

		Started = true;
		m_livingTimer = m_livingTime;
		// Starting the timer full makes the first Update after Activate fire at once.
		m_firerateTimer = FireRate;
		m_ownerTargetID = _ownerTargetID;
		m_blastOrigin = FollowOwner ? ConnectedShipList.GetTargetableObjectFromID(m_ownerTargetID).transform : transform;
	}

	public override void Stop()
	{
		m_firerateTimer = FireRate;
		Started = false;
		if(m_blastFX)
		{
			m_blastFX.SetActive(false);
		}
	}
}
