using UnityEngine;

// Put on a weapon's graphics by its mount: each frame it turns the graphics smoothly towards the point the firing
// system gives (a locked target, else straight ahead), faster with a higher Speed. Shots leave along AimingDir.
public class SmoothAimer : MonoBehaviour
{
    public float Speed = 3f;

    private Vector3 m_target;
    private bool m_hasTarget;
    private Transform m_transform;

    private void Awake()
    {
        m_transform = transform;
    }

    private void Update()
    {
        if (!m_hasTarget)
        {
            return;
        }

        Vector3 toTarget = m_target - m_transform.position;
        if (toTarget.sqrMagnitude > 0f)
        {
            Vector3 up = m_transform.parent ? m_transform.parent.up : Vector3.up;
            Quaternion aim = Quaternion.LookRotation(toTarget, up);
            m_transform.rotation = Quaternion.Lerp(m_transform.rotation, aim, Mathf.Clamp01(Speed * Time.deltaTime));
        }
    }

    public Vector3 AimingDir
    {
        get { return transform.forward; }
    }

    public Vector3 Target
    {
        get { return m_target; }
        set
        {
            m_target = value;
            m_hasTarget = true;
        }
    }
}
