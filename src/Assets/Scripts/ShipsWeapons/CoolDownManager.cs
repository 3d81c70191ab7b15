/*
 * Runs an ability through Activation, InUse, Cooldown and back to Ready. ConsumeResource starts
 * the cycle, and Update counts the timer down each frame, stepping to the next state when it runs
 * out. ChangeState loads each state's duration into the timer. SetMount supplies the activation
 * delay, and SyncStats supplies the stats that scale the cooldown.
 */
using UnityEngine;

public class CoolDownManager : RessourceManager
{
    public enum CooldownState
    {
        Activation = 0,
        InUse,
        Cooldown,
        Ready,
    }
    public CooldownState CurrentState = CooldownState.Ready;

    public float MAX_USE_TIME = 0.0f;
    public float COOLDOWN_TIME = 0.0f;

    protected float m_activationTime = 0.0f;
    /// <summary>
    /// For example, COOLDOWN_TIME 10 with AbilityCooldown 0.8 gives 8 seconds. SyncStats must have
    /// run first.
    /// </summary>
    private float MaxCooldDownTime { get { return COOLDOWN_TIME * m_ownerStats.AbilityCooldown; } }

    protected float m_currentTimer = 0.0f;
    protected float m_currentMaxTimer = 0.0f;

    protected bool m_inUse = false;
    public float CurrentTimer { get { return m_currentTimer; } }
    public float CurrentMaxTimer { get { return m_currentMaxTimer; } }

    public bool IsReady { get { return CurrentState == CooldownState.Ready; } }
    public bool InActivation { get { return CurrentState == CooldownState.Activation; } }
    public bool InUse { get { return CurrentState == CooldownState.InUse; } } 
    public bool InCooldown { get { return CurrentState == CooldownState.Cooldown; } }

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
    }

    protected void Update()
    {
        // Overshoot below zero does not carry over, because ChangeState overwrites the timer in
        // the same frame.
        if (m_currentTimer > 0f)
        {
            m_currentTimer -= Time.deltaTime;
        }
        else if (m_currentTimer < 0f)
        {
            m_currentTimer = 0f;
        }

        if (m_currentTimer <= 0f && CurrentState != CooldownState.Ready)
        {
            // Steps by enum value, so the enum must stay in the order Activation, InUse, Cooldown,
            // Ready. Ready is excluded, so the cast never leaves the enum.
            ChangeState((CooldownState)((int)CurrentState + 1));
        }
    }

    protected virtual void ChangeState(CooldownState _state)
    {
        CurrentState = _state;

        switch(CurrentState)
        {
            case CooldownState.Cooldown:
                m_currentTimer = m_currentMaxTimer = MaxCooldDownTime;
                break;
            case CooldownState.Activation:
                m_currentTimer = m_currentMaxTimer = m_activationTime;
                break;
            case CooldownState.InUse:
                m_currentTimer = m_currentMaxTimer = MAX_USE_TIME;
                break;
            default:
                m_currentTimer = 0f;
                break;
        }
    }

    public override bool IsRessourceAvailable()
    {
        return (CurrentState == CooldownState.Ready) || (CurrentState == CooldownState.InUse && m_currentTimer > 0f);
    }

    public override void ConsumeResource()
    {
        // With no activation delay, any state except InUse jumps straight to InUse. Otherwise only
        // Ready starts Activation, and calls in other states do nothing.
        if (m_activationTime == 0 && CurrentState != CooldownState.InUse)
        {
            ChangeState(CooldownState.InUse);
        }
        else if (CurrentState == CooldownState.Ready)
        {
            ChangeState(CooldownState.Activation);
        }
    }

    public void ResetActivation(CooldownState _state)
    {
        ChangeState(_state);
    }

    public override void SetMount(Mount _mount)
    {
        base.SetMount(_mount);

        // Find out the activation time of the ability.
        WeaponEffect[] effects = WeaponMount.MountedFS.EffectList;
        for (int i = 0; i < effects.Length; i++)
        {
            // Keeps the longest ActivationDelay among non-null effects. The value only grows, so a
            // later SetMount cannot shorten it.
            if( effects[i] && effects[i].ActivationDelay > m_activationTime )
            {
                m_activationTime = effects[i].ActivationDelay;
            }
        }
    }
}
