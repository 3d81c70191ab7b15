using UnityEngine;

using DamageTypes = DamageTypeManager.DamageTypes;
using StatusEffects = DamageTypeManager.StatusEffects;

// On a ship: the weapon mods (WeaponMod) fill a trigger for each negative status effect; a full trigger puts the effect
// on the ship. A trigger not fed for TriggerResetTime empties. The Black Hole, Nova and Genesis abilities put their
// combo damage type on the ship straight away, with the status effects the combo brings.
public class NegativeEffectManager : MonoBehaviour
{
    public enum NegEffectPotency { Weak, Normal, Strong }

    private static readonly float[] POTENCY_MULTIPLIERS = new float[] { 0.5f, 1f, 2f };

    public float TriggerThreshold = 30f;
    public float TriggerResetTime = 5f;
    public float NegEffectIntensity = 10f;
    public float NegEffectTime = 5f;
    public float SpecialEffectTime = 3f;

    private ShipTargetableObject m_ownerTargetObj;
    private float[] m_triggers = new float[System.Enum.GetValues(typeof(StatusEffects)).Length];
    private float[] m_triggerTimers = new float[System.Enum.GetValues(typeof(StatusEffects)).Length];

    public void SetOwnerTargetObj(ShipTargetableObject _owner)
    {
        m_ownerTargetObj = _owner;
    }

    private void Update()
    {
        for (int i = 0; i < m_triggers.Length; i++)
        {
            if (m_triggerTimers[i] > 0f)
            {
                m_triggerTimers[i] -= Time.deltaTime;
                if (m_triggerTimers[i] <= 0f)
                {
                    m_triggerTimers[i] = 0f;
                    m_triggers[i] = 0f;
                }
            }
        }
    }

    public void IncreaseNegEffect(StatusEffects _type, NegEffectPotency _potency, float _triggerValue)
    {
        if (m_ownerTargetObj == null || m_ownerTargetObj.IsTargetDestroyed)
        {
            return;
        }

        int id = (int)_type;
        m_triggers[id] += _triggerValue;
        m_triggerTimers[id] = TriggerResetTime;

        if (m_triggers[id] >= TriggerThreshold)
        {
            m_triggers[id] -= TriggerThreshold;
            m_ownerTargetObj.AddStatusEffect(_type, NegEffectIntensity * POTENCY_MULTIPLIERS[(int)_potency], NegEffectTime);
        }
    }

    public void ResetTriggers()
    {
        for (int i = 0; i < m_triggers.Length; i++)
        {
            m_triggers[i] = 0f;
            m_triggerTimers[i] = 0f;
        }
    }

    public void ActivateBlackHoleEffect()
    {
        ActivateComboEffect(DamageTypes.BlackHole);
    }

    public void ActivateGenesisEffect()
    {
        ActivateComboEffect(DamageTypes.Genesis);
    }

    public void ActivateNovaEffect()
    {
        ActivateComboEffect(DamageTypes.Nova);
    }

    // As if the combo had been made on the ship, without its damage
    private void ActivateComboEffect(DamageTypes _combo)
    {
        if (m_ownerTargetObj != null && !m_ownerTargetObj.IsTargetDestroyed)
        {
            m_ownerTargetObj.AddDamageType((int)_combo, SpecialEffectTime, 0f, -1, -1, true);
        }
    }
}
