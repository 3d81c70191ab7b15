/*
 * Deals damage each time Affect is called. The amount is scaled by the shot's fire rate, the
 * effect potency, a carrier-part factor and an optional ramp that grows while the shoot input is
 * held. Update moves a timer forward while firing and rewinds or clears it on release, then reads
 * the ramp curve at that time. The base damage comes from the mount's part stats and owner
 * modifiers when both exist, otherwise from DefaultDamage. When damage types are set, the damage
 * goes through DamageType.
 */
using UnityEngine;

public class ContinuousDamage : WeaponEffect
{
    public float DefaultDamage;
    public float CarrierPartDamageModifier = 1;
    public bool UseDamageModifierInUse;
    private float m_modifierTimer;
    public AnimationCurve DmgModOverTime = new AnimationCurve();
    private float m_maxTime;
    public bool ResetModifierOnReleaseInput;
    private float m_damageModifier=1;

    void Awake()
    {
        if (UseDamageModifierInUse)
        {
            // The ramp lasts until the time of the curve's last key, so the curve needs at least
            // one key when the ramp is on.
            m_maxTime = DmgModOverTime.keys[DmgModOverTime.keys.Length - 1].time;
        }
    }

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
    }

    void Update()
    {
        if (UseDamageModifierInUse && m_shipMount)
        {
            if (!m_shipMount.IsShootInput && m_modifierTimer>0)
            {
                if (ResetModifierOnReleaseInput)
                {
                    m_modifierTimer = 0;
                }
                else
                {
                    // When the reset option is off, the timer falls back at the same rate it rose
                    // and stops at 0.
                    m_modifierTimer -= Time.deltaTime;
                    if (m_modifierTimer < 0)
                    {
                        m_modifierTimer = 0;
                    }
                }

            }
            else if (m_shipMount.IsShootInput &&m_modifierTimer < m_maxTime)
            {
                m_modifierTimer += Time.deltaTime;
                if (m_modifierTimer > m_maxTime)
                {
                    m_modifierTimer = m_maxTime;
                }
            }

            m_damageModifier = DmgModOverTime.Evaluate(m_modifierTimer);
        }
    }

    public float Damage
    {
            get
        {
            if (m_mount && m_ownerStats)
            {
                return m_mount.PartStats.Damage * m_ownerStats.DamageModifier *m_ownerStats.GetAmplifyDamageModifier(m_dTypes);
            }
            return DefaultDamage;
        }
    }

    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed))
        {
           bool isCarrier = _target is CarrierPartTargetableObject;
            float carrierModifier = isCarrier ? CarrierPartDamageModifier : 1;
            if (m_dTypes != null)
            {
                // For example, Damage 10, fire rate 0.5, potency 1, ramp 2 and carrier factor 0.5
                // give 5 damage per call.
                m_dTypes.Affect(_target, Damage *_fireRate * m_effectPotency*m_damageModifier* carrierModifier,OwnerID,OwnerTargetID); 
            }
            else
            {
                _target.ReceiveDamage(Damage *_fireRate * m_effectPotency* m_damageModifier* carrierModifier, OwnerID, OwnerTargetID);
            }
        }
    }
}
