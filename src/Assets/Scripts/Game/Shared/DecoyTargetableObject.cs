using UnityEngine;

public class DecoyTargetableObject : ShipTargetableObject
{
	public bool Kamikaze = false;
	private bool m_beenHit = false;

	private float m_summonerMaxHealth = 1.0f;
	private float m_summonerHealth = 1.0f;
	private int m_dealerTargetID = -1;

	/// <summary>
	/// Master client copies its local health into the replicated value; other clients overwrite
	/// local health from it. Once destroyed, the master stops publishing.
	/// </summary>
	protected override void UpdateHealth()
	{
		// The master client has to deal with the income damages on all objects it owns
		if (PhotonNetwork.isMasterClient)
		{
			if (!m_serverCurrentIsDestroyed)
			{
				if (m_serverCurrentHealth != m_health)
				{
					m_serverCurrentHealth = m_health;
				}
			}
		}
		else
		{
			if (m_health != m_serverCurrentHealth)
			{
				m_health = m_serverCurrentHealth;
			}
		}

		// Also update the decoy shield that has been summoned by sucking the damage done by the decoy
		if (m_guiScreenIndicator)
		{
			if (m_guiScreenIndicator.Shield != m_summonerHealth)
			{
				m_guiScreenIndicator.UpdateShield(m_summonerHealth, m_summonerMaxHealth);
			}
		}
	}

	/// <summary>
	/// Local and replicated health are both reset, so the sync in UpdateHealth has nothing stale to
	/// copy either way.
	/// </summary>
	public override void Revive(float _maxHealth)
	{
		m_unTargetable = false;

		m_health = _maxHealth;
		m_serverCurrentHealth = _maxHealth;
		m_serverCurrentIsDestroyed = false;
	}

	public override void ReceiveDamageAndTypes(float _damage, DamageTypeManager.DamageTypes[] _types, float[] _time, int _dealerPhotonPlayerID, int _dealerTargetID)
	{
		// Only the first dealer with a real target ID (not -1) is kept. Later hits leave it alone
		// until ResetKamikaze clears the flag.
		if (Kamikaze && _dealerTargetID != -1)
		{
			if (!m_beenHit)
			{
				m_beenHit = true;
				m_dealerTargetID = _dealerTargetID;
			}
		}

		// Types and times are passed as null, so the damage lands but no status effect comes with
		// it.
		base.ReceiveDamageAndTypes(_damage, null, null, _dealerPhotonPlayerID, _dealerTargetID);
	}

	public override void IncreaseNegEffect(DamageTypeManager.StatusEffects _type, NegativeEffectManager.NegEffectPotency _potency, float _triggerValue)
	{
		// A decoy is affected by no negative effects
	}

	public override void ActivateBlackHoleEffect()
	{
		// Immune, immune, immune !
	}

	public override void ActivateNovaEffect()
	{
		// Immune, immune, immune !
	}

	public override void ActivateGenesisEffect()
	{
		// Immune, immune, immune !
	}

	/// <summary>
	/// Lets the next qualifying hit record a new dealer.
	/// </summary>
	public void ResetKamikaze()
	{
		m_dealerTargetID = -1;
		m_beenHit = false;
	}

	protected override void Destroyed()
	{
		if (m_guiBlipIndicator != null)
		{
			m_guiBlipIndicator.Show(false);
		}
	}

	public float SummonerHealth
	{
		set
		{
			m_summonerHealth = value;
		}
		get
		{
			return m_summonerHealth;
		}
	}

	public float SummonerMaxHealth
	{
		set
		{
			m_summonerMaxHealth = value;
		}
		get
		{
			return m_summonerMaxHealth;
		}
	}

	public bool HasBeenHit
	{
		set
		{
			m_beenHit = value;
		}
		get
		{
			return m_beenHit;
		}
	}

	public int DealerTargetID
	{
		get
		{
			return m_dealerTargetID;
		}
	}
}
