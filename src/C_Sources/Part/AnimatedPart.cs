/*
 * Drives a part's Animator from the ship assigned through AnimShip. Each frame it smooths the
 * ship's steer and roll ratios into animator floats and blends three animator layers toward target
 * weights. The speed and boost-charging handlers only set the boost target and its blend rate,
 * which Update then follows. Until a ship is assigned, Update does nothing.
 */
using UnityEngine;

public class AnimatedPart : MonoBehaviour
{
    //----------------
    /* Local variables */
    //----------------
    private Ship        m_ship;
    private Animator    m_animator;
    /// <summary>
    /// Current value, current layer weight and target layer weight for steering; the roll and boost
    /// lines below follow the same pattern.
    /// </summary>
    private float       m_steer,        m_steerWeight,      m_targetSteerWeight;
    private float       m_roll,         m_rollWeight,       m_targetRollWeight;
    private float       m_boostWeight,  m_targetBoostWeight;
    
    public float        SteerMultiplier = 1.0f;
    public float        SteerWeightMultiplier = 1.2f;

    public float        RollMultiplier = 1.0f;
    public float        RollWeightMultiplier = 1.2f;

    /// <summary>
    /// Blend rate of the boost layer. The handlers switch it between 10 while charging and 1 when
    /// leaving boost.
    /// </summary>
    private float       m_boostWeightSpeed = 2f;


    private void Start ()
    {
        m_animator = GetComponent<Animator>();
    }
    
    
    private void Update ()
    {
        if (m_ship)
        {
            // Steering Animation
            float roll = m_ship.RotXRatio;
            float steer = m_ship.RotZRatio;

            // Snapping small values to zero keeps the Lerp from leaving a tiny residue that never
            // reaches exactly zero.
            if (Mathf.Abs(m_steer) < 0.01f)
                m_steer = 0f;

            // Exponential smoothing: at 60 fps t is about 0.033, so m_steer moves about 3% of the
            // way to the ship's value each frame.
            m_steer = Mathf.Lerp(m_steer, steer, Time.deltaTime * 2.0f);
            // The parameter is twice the smoothed value times SteerMultiplier; for example,
            // m_steer 0.4 with a multiplier of 1 sends 0.8.
            m_animator.SetFloat("Steer", (m_steer * 2f) * SteerMultiplier);
            // The steer layer's target weight grows with the size of the steer in either
            // direction.
            m_targetSteerWeight = Mathf.Abs(m_steer * SteerWeightMultiplier);

            // Rolling animation
            if (Mathf.Abs(m_roll) < 0.01f)
                m_roll = 0f;

            m_roll = Mathf.Lerp(m_roll, roll, Time.deltaTime * 2.0f);
            m_animator.SetFloat("Roll", (m_roll * 2f) * RollMultiplier);
            m_targetRollWeight = Mathf.Abs(m_roll * RollWeightMultiplier);

            // Layers
            if (m_animator.GetLayerWeight(2) != m_targetSteerWeight)
            {
                // At 60 fps t is about 0.17, so a weight of 0 heading to 0.6 reaches 0.1 after one
                // frame.
                m_steerWeight = Mathf.Lerp(m_steerWeight, m_targetSteerWeight, Time.deltaTime * 10.0f);
                m_animator.SetLayerWeight(2, m_steerWeight);

                // Once Diff reports a gap under 0.01, the weight snaps to the target. The next
                // frame writes the exact target, and the exact comparison above then stops further
                // writes.
                if ((m_targetSteerWeight).Diff(m_steerWeight) < 0.01f)
                    m_steerWeight = m_targetSteerWeight;
            }
            if (m_animator.GetLayerWeight(3) != m_targetRollWeight)
            {
                m_rollWeight = Mathf.Lerp(m_rollWeight, m_targetRollWeight, Time.deltaTime * 10.0f);
                m_animator.SetLayerWeight(3, m_rollWeight);

                if ((m_targetRollWeight).Diff(m_rollWeight) < 0.01f)
                    m_rollWeight = m_targetRollWeight;
            }
            if (m_animator.GetLayerWeight(1) != m_targetBoostWeight)
            {
                // Uses the rate last set by a handler rather than a fixed 10.
                m_boostWeight = Mathf.Lerp(m_boostWeight, m_targetBoostWeight, Time.deltaTime * m_boostWeightSpeed);
                m_animator.SetLayerWeight(1, m_boostWeight);

                if ((m_targetBoostWeight).Diff(m_boostWeight) < 0.01f)
                    m_boostWeight = m_targetBoostWeight;
            }
        }
    }


    /// <summary>
    /// Maps the ship's speed state to the "Speed" float (0, 0.5 or 1). In the BOOST state "Speed"
    /// keeps its previous value. The argument is not read.
    /// </summary>
    private void OnShipChangedSpeed(int _lastState)
    {
        if (m_ship)
        {
            Thrusters.SpeedState speedState = m_ship.GetSpeedState();

            if (speedState == Thrusters.SpeedState.VERY_SLOW)
                m_animator.SetFloat("Speed", 0f);
            else if (speedState == Thrusters.SpeedState.SLOW)
                m_animator.SetFloat("Speed", .5f);
            else if (speedState == Thrusters.SpeedState.FAST)
                m_animator.SetFloat("Speed", 1f);

            // Boost
            if (speedState == Thrusters.SpeedState.BOOST)
            {
                // Entering boost keeps the current blend rate, which is 10 if boost charging came
                // first.
                m_animator.SetInteger("Boost", 2);
                m_targetBoostWeight = 1.0f;
            }
            else
            {
                m_boostWeightSpeed = 1.0f;
                m_targetBoostWeight = 0f;
                m_animator.SetInteger("Boost", 0);
            }
        }
    }


    /// <summary>
    /// Charging raises the boost layer quickly (rate 10); cancelling lowers it slowly (rate 1).
    /// Unlike the other methods, this one does not check for an assigned ship.
    /// </summary>
    private void OnShipBoostCharging(bool _activated)
    {
        if (_activated)
        {
            m_animator.SetInteger("Boost", 1);
            m_targetBoostWeight = 1f;
            m_boostWeightSpeed = 10f;
        }
        else
        {
            m_boostWeightSpeed = 1f;
            m_animator.SetInteger("Boost", 0);
            m_targetBoostWeight = 0f;
        }
    }

    #region Accessors
    
    public Ship AnimShip
    {
        get { return m_ship; }
        set { m_ship = value; }
    }
    #endregion
}
