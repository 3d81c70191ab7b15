/*
 * A timed or permanent bonus. Timing is measured from the last Activate call, so a bonus that was
 * never activated counts from the start of the game.
 */
using UnityEngine;

public class StatBonus
{
    public bool     Permanent = false;
    public float    ActiveTime;
    public float    BonusStrength = 0f;

    public float    ActivationTime = 0.0f;


    public void Activate()
    {
        ActivationTime = Time.time;
    }

    #region Accessors

    public bool IsExpired
    {
        get { return !Permanent && Time.time - ActivationTime > ActiveTime; }
    }

    public float RemainingTime
    {
        // Permanent bonuses return -1. For example, ActiveTime 5 activated at time 10 gives 3 at
        // time 12, and the value goes negative after expiry.
        get { return Permanent ? -1 : ActiveTime - (Time.time - ActivationTime); }
    }

    #endregion
}
