using UnityEngine;
using System.Collections.Generic;

using StatusEffects = DamageTypeManager.StatusEffects;

// One status effect on a TargetableObject (a child of its "StatusEffects" object, named after the effect).
// Stacks (intensity, time) build up and run out; while any is left the effect acts on the object with their total intensity.
public class StatusEffect : MonoBehaviour
{
    // Fields of the network string (ToString / SetValues)
    public enum Params { Value, MaxTime }

    protected class Stack
    {
        public float Value;
        public float Time;
    }

    /// <summary>
    /// Damage over time builds up and is dealt in one hit every 0.5 s.
    /// </summary>
    private const float DAMAGE_TICK = 0.5f;
    private const float MAX_SLOWDOWN = 0.45f;   // per effect, so two of them never stop a ship

    public StatusEffects StatusType;
    public Texture2D Icon;
    public int MaxStacks = 5;

    protected TargetableObject m_owner;
    protected List<Stack> m_stacks = new List<Stack>();
    protected float m_totalIntensity;
    protected float m_totalTime;
    protected bool m_refreshed;

    // What the effect has put on its object, so it can be changed and taken off
    protected float m_appliedModifier;
    protected bool m_appliedState;
    protected float m_pendingDamage;
    protected float m_damageTimer;

    public virtual void Init(TargetableObject _owner)
    {
        m_owner = _owner;

        StatusEffects type;
        // The object name sets the type when it matches an enum name exactly; otherwise the
        // inspector value stays.
        if (System.Enum.TryParse(name, out type))
        {
            StatusType = type;
        }

        // The icon art is not in the project: a blank texture named after the effect
        if (Icon == null)
        {
            Icon = new Texture2D(1, 1);
            Icon.name = StatusType.ToString();
        }

        // A fresh effect has no stacks, so this does not report an end.
        Reset();
    }

    protected virtual void Update()
    {
        if (m_owner == null || m_stacks.Count == 0)
        {
            return;
        }

        bool stackRanOut = false;
        // Backwards, so removing a stack does not skip the next one.
        for (int i = m_stacks.Count - 1; i >= 0; i--)
        {
            m_stacks[i].Time -= Time.deltaTime;
            if (m_stacks[i].Time <= 0f)
            {
                RemoveStack(i, true);
                stackRanOut = true;
            }
        }

        // Called before UpdateTotals, so this frame still uses the intensity of stacks that just
        // ran out, and with none left the pending damage is dealt.
        UpdateDamage(m_totalIntensity);
        UpdateTotals();

        if (m_stacks.Count == 0)
        {
            EffectHasEnded();
        }
        else
        {
            ApplyEffect(m_totalIntensity);
            // The master client resends when a stack ran out but others remain; when all have,
            // EffectHasEnded sends the end.
            if (stackRanOut && PhotonNetwork.isMasterClient)
            {
                m_owner.RefreshStatusEffects();
            }
        }
    }

    public void AddStack(float _value, float _time)
    {
        if (_time <= 0f)
        {
            return;
        }

        m_stacks.Add(new Stack { Value = _value, Time = _time });

        // Too many: the one closest to its end goes
        if (m_stacks.Count > MaxStacks)
        {
            // On equal times, the one added earliest goes.
            int shortest = 0;
            for (int i = 1; i < m_stacks.Count; i++)
            {
                if (m_stacks[i].Time < m_stacks[shortest].Time)
                {
                    shortest = i;
                }
            }
            // _ranOut false: dropped for room, not expired.
            RemoveStack(shortest, false);
        }

        m_refreshed = true;
        UpdateTotals();
        ApplyEffect(m_totalIntensity);
    }

    // From the master client: the total intensity and the time left, as one stack
    public void SetValues(float _value, float _maxTime)
    {
        // Ended here without StatusEffectEnded, unlike Reset.
        if (_maxTime <= 0f)
        {
            if (m_stacks.Count > 0)
            {
                m_stacks.Clear();
                UpdateTotals();
                ApplyEffect(0f);
            }
            return;
        }

        // Refreshed only when the master client's values are longer or stronger than what is held.
        if (_maxTime > m_totalTime || _value > m_totalIntensity)
        {
            m_refreshed = true;
        }

        m_stacks.Clear();
        m_stacks.Add(new Stack { Value = _value, Time = _maxTime });
        UpdateTotals();
        ApplyEffect(m_totalIntensity);
    }

    // Every stack removed and the effect taken off (purge, end sent by the master client)
    public void Reset()
    {
        // The end is reported only for an effect that had stacks.
        bool wasActive = m_stacks.Count > 0;

        m_stacks.Clear();
        UpdateTotals();
        ApplyEffect(0f);
        m_refreshed = false;
        m_pendingDamage = 0f;
        m_damageTimer = 0f;

        if (wasActive && m_owner != null)
        {
            m_owner.StatusEffectEnded(StatusType);
        }
    }

    protected virtual void RemoveStack(int _index, bool _ranOut)
    {
        m_stacks.RemoveAt(_index);
    }

    protected void EffectHasEnded()
    {
        ApplyEffect(0f);
        m_pendingDamage = 0f;
        m_damageTimer = 0f;

        if (PhotonNetwork.isMasterClient)
        {
            m_owner.StatusEffectEnded(StatusType);
            if (m_owner.photonView != null)
            {
                m_owner.photonView.RPC("SendClientStatusEffectHasEnded", PhotonTargets.Others, (int)StatusType);
            }
        }
    }

    protected void UpdateTotals()
    {
        m_totalIntensity = 0f;
        m_totalTime = 0f;
        for (int i = 0; i < m_stacks.Count; i++)
        {
            m_totalIntensity += m_stacks[i].Value;
            // Intensities add and the time is the longest: stacks (10, 3 s) and (5, 6 s) give 15
            // for 6 s.
            m_totalTime = Mathf.Max(m_totalTime, m_stacks[i].Time);
        }
    }

    // Damage over time, dealt by the master client every DAMAGE_TICK (what is left when the effect ends goes too)
    protected void UpdateDamage(float _intensity)
    {
        float damagePerSecond;
        switch (StatusType)
        {
            case StatusEffects.BURN:
                // Intensity is damage per second.
                damagePerSecond = _intensity;
                break;
            case StatusEffects.POISON:
                // Per mille of max health a second: intensity 10 with max health 2000 gives 20 a
                // second.
                damagePerSecond = _intensity * 0.001f * m_owner.MaxTargetHealth;
                break;
            default:
                return;
        }

        // After the type check: only the master client deals damage, and nothing builds up
        // elsewhere.
        if (!PhotonNetwork.isMasterClient || m_owner.IsTargetDestroyed)
        {
            return;
        }

        m_pendingDamage += damagePerSecond * Time.deltaTime;
        m_damageTimer += Time.deltaTime;

        // Also dealt when the last stack is gone, so the part of a tick left at the end is not
        // lost.
        if (m_damageTimer >= DAMAGE_TICK || m_stacks.Count == 0)
        {
            m_damageTimer = 0f;
            float damage = m_pendingDamage;
            m_pendingDamage = 0f;
            if (damage > 0f)
            {
                m_owner.ReceiveDamage(damage, -1, -1);
            }
        }
    }

    // Puts the effect of this intensity on the object (0: takes it off)
    protected virtual void ApplyEffect(float _intensity)
    {
        if (m_owner == null)
        {
            return;
        }

        Ship ship = (m_owner is ShipTargetableObject) ? ((ShipTargetableObject)m_owner).OwnerShip : null;
        bool active = _intensity > 0f;
        float modifier;

        switch (StatusType)
        {
            case StatusEffects.CORROSION:       // % of resistance lost
                modifier = _intensity;
                // Only the change from what is already applied is added: 20 then 30 adds 20 then
                // 10, and 0 takes the 30 back.
                m_owner.VulnerabilityModifier += modifier - m_appliedModifier;
                m_appliedModifier = modifier;
                break;

            case StatusEffects.EXPOSED:         // % more damage taken
                // Intensity 25 adds 0.25 to the multiplier.
                modifier = _intensity * 0.01f;
                m_owner.DamageMultiplier += modifier - m_appliedModifier;
                m_appliedModifier = modifier;
                break;

            case StatusEffects.FREEZE:          // % of speed and handling lost
            case StatusEffects.UNBALANCED:      // % of handling lost
            case StatusEffects.FAULTY_CORE:     // % of speed lost
                // Not a ship: nothing is applied and m_appliedModifier stays 0.
                if (ship)
                {
                    // Intensity 60 gives 0.45. FREEZE goes into both modifiers.
                    modifier = Mathf.Clamp(_intensity * 0.01f, 0f, MAX_SLOWDOWN);
                    if (StatusType != StatusEffects.FAULTY_CORE)
                    {
                        ship.UnbalancedModifier += modifier - m_appliedModifier;
                    }
                    if (StatusType != StatusEffects.UNBALANCED)
                    {
                        ship.FaultyCoreModifier += modifier - m_appliedModifier;
                    }
                    m_appliedModifier = modifier;
                }
                break;

            case StatusEffects.AMMO_LEAK:       // each 10 of intensity: one more ammo used a shot
                if (ship)
                {
                    // Intensity 25 adds 2.5.
                    modifier = _intensity * 0.1f;
                    ship.AmmoUseMultiplier += modifier - m_appliedModifier;
                    m_appliedModifier = modifier;
                }
                break;

            case StatusEffects.PARALYSIS:
                // On/off effects act only when the state changes.
                if (active != m_appliedState)
                {
                    // Leaves a destroyed ship uncontrolable
                    if (active || !m_owner.IsTargetDestroyed)
                    {
                        m_owner.UnControlable = active;
                    }
                    m_appliedState = active;
                }
                break;

            case StatusEffects.SILENCE:
                if (ship && active != m_appliedState)
                {
                    // Abilities come back only out of the dock (docking turns them off)
                    if (active || (!ship.Docked && !m_owner.IsTargetDestroyed))
                    {
                        if (ship.AddOnAbility != null)
                        {
                            ship.AddOnAbility.ActivateWeapon(!active);
                        }
                        if (ship.SpeciesAbility != null)
                        {
                            ship.SpeciesAbility.ActivateWeapon(!active);
                        }
                    }
                    m_appliedState = active;
                }
                break;

            case StatusEffects.JAMMED:
                if (ship && active != m_appliedState)
                {
                    ship.IsRadarJammed = active;
                    m_appliedState = active;
                }
                break;

            case StatusEffects.BOOST_LOCK:
                if (ship && active != m_appliedState)
                {
                    ship.EnableBoost(!active);
                    m_appliedState = active;
                }
                break;

            default:
                // BURN, POISON (UpdateDamage) and SHIELD_BURST (ShieldBurst) act over time
                break;
        }
    }

    public override string ToString()
    {
        // Value then MaxTime (Params): 12.5 for 3 s gives "12.50:3.00".
        return m_totalIntensity.ToString("0.00") + ":" + m_totalTime.ToString("0.00");
    }

    public bool Refreshed
    {
        get { return m_refreshed; }
        set { m_refreshed = value; }
    }

    public float TotalIntensity
    {
        get { return m_totalIntensity; }
    }

    public float TotalTime
    {
        get { return m_totalTime; }
    }
}
