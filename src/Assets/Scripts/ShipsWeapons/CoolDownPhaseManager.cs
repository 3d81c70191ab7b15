/*
 * Lets an external Phase drive the cooldown. While a phase is set, the timer mirrors its
 * ProgressionTime and the state never advances on its own. ConsumeResource drops the phase and
 * falls back to the base countdown, starting from Cooldown.
 */
using UnityEngine;

public class CoolDownPhaseManager : CoolDownManager
{
    protected Phase m_currentPhase = null;

    protected void Update()
    {
        if (m_currentPhase)
        {
            m_currentTimer = m_currentPhase.ProgressionTime;
        }
        else
        {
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
                ChangeState((CooldownState)((int)CurrentState + 1));
            }
        }
    }    

    public void SetPhase(Phase _phase)
    {
        m_currentPhase = _phase;
        // State and duration come straight from the phase, bypassing ChangeState.
        CurrentState = m_currentPhase.PhaseState;

        m_currentTimer = m_currentMaxTimer = m_currentPhase.PhaseDuration;
    }

    public override void ConsumeResource()
    {
        m_currentPhase = null;
        ChangeState(CooldownState.Cooldown);
    }
}
