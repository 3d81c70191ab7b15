/*
 * A panel that slides between its starting local position and SlidingTarget, toggled by button
 * activation. Each frame it measures progress along the current leg, maps that through SpeedCurve
 * to a speed, and moves toward the active end. Enabling resets Shown to its Inspector value and
 * snaps the panel into place.
 */
using UnityEngine;

public class SlidingPanel : ButtonReaction
{
    public bool Shown;
    public Vector3 SlidingTarget = Vector3.zero;

    public float SpeedModifier = 1.0f;
    public AnimationCurve SpeedCurve;

    private Vector3 m_startingPos;
    private bool m_default;
    private float m_evaluate;

    void Awake()
    {
        base.Awake();

        // Remembers the configured Shown value for OnEnable resets.
        m_default = Shown;
        m_startingPos = transform.localPosition;
    }


    void Update()
    {
        if (Shown)
        {
            // The arguments run from the leg's start to its end, and are swapped when hiding.
            m_evaluate = transform.localPosition.GetLerp(m_startingPos, SlidingTarget);
        }
        else
        {
            m_evaluate = transform.localPosition.GetLerp(SlidingTarget, m_startingPos);
        }

        // MoveTowards never overshoots; the step is curve value × deltaTime × SpeedModifier, e.g.
        // 2 × 0.02 × 1 = 0.04 units this frame.
        transform.localPosition = Vector3.MoveTowards(
            transform.localPosition,
            Shown ? SlidingTarget : m_startingPos,
            SpeedCurve.Evaluate(m_evaluate) * Time.deltaTime * SpeedModifier);
    }

    void InstantTarget()
    {
        transform.localPosition = Shown ? SlidingTarget : m_startingPos;
    }

    protected override void Activated(object _sender, System.EventArgs _e)
    {
        base.Activated(_sender, _e);
        // Flipping mid-slide reverses direction from the panel's current position.
        Shown = !Shown;
    }

    void OnEnable()
    {
        Shown = m_default;
        InstantTarget();
    }
}
