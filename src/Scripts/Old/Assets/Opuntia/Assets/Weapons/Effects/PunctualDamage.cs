/*
 * Applies one hit's worth of damage per Affect, with an optional cap over a time window. The first
 * hit after a window ends starts a MaxDamageTime timer, and hits add to a running total until it
 * reaches MaxDamage. Update clears the total when the timer runs out. A MaxDamage of 0 turns the
 * cap off.
 */
using UnityEngine;

public class PunctualDamage : WeaponEffect
{
    public float DefaultDamage;
    public float MaxDamage;
    public float MaxDamageTime;
    private float m_currentDamage;
    private float m_maxDamageTimer;

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
    }

    void Update()
    {
        if (MaxDamage != 0)
        {
            if (m_maxDamageTimer > 0)
            {
                m_maxDamageTimer -= Time.deltaTime;
                if (m_maxDamageTimer <= 0)
                {
                    m_currentDamage = 0;
                }
            }
        }
    }

    public float Damage
    {
        get
        {
            if (m_mount && m_ownerStats)
            {
                // Damage-type amplification applies only when types are actually listed; otherwise
                // the factor is 1.
                return m_mount.PartStats.Damage * m_ownerStats.DamageModifier * ((m_dTypes != null && m_dTypes.DTypes.Length > 0) ? m_ownerStats.GetAmplifyDamageModifier(m_dTypes) : 1);
            }
            return DefaultDamage;
        }
    }
    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
            float damageToInflict = Damage * m_effectPotency;
            if (MaxDamage != 0)
            {
                if (m_maxDamageTimer <= 0)
                {
                    m_maxDamageTimer = MaxDamageTime;
                }
                if (m_currentDamage < MaxDamage)
                {
                    
                    if(m_currentDamage+damageToInflict>MaxDamage)
                    {
                        // The hit is trimmed to fit under the cap. With a total of 80, a hit of 30
                        // and a cap of 100, the hit deals 20 and the total becomes 100, so later
                        // hits deal 0 until Update resets the total.
                        damageToInflict -= ((m_currentDamage + damageToInflict) - MaxDamage);
                    }

                    m_currentDamage += damageToInflict;
                }
                else
                {
                    damageToInflict = 0;
                }
            }
            // A hit of zero damage sends nothing to the target.
            if (damageToInflict != 0)
            {
                if (m_dTypes != null&& m_dTypes.DTypes.Length>0)
                {
                    m_dTypes.Affect(_target, damageToInflict, OwnerID, OwnerTargetID);
                }
                else
                {
                    _target.ReceiveDamage(damageToInflict, OwnerID, OwnerTargetID);
                }
            }
        }
    }
}
