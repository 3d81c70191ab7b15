/*
 * Moves one pooled projectile transform from a start point to an end point. It speeds up to a cap,
 * can follow a ship target, and stretches its z scale as it leaves the muzzle. BulletFX launches
 * it with Fire, calls Update each frame, and reads Exploded to learn when it has arrived.
 */
using UnityEngine;

public class Bullet
{
    public Transform Trans;
    public float Acceleration;
    public float Speed;
    private float m_currentSpeed;
    public Vector3 StartPos;
    public Vector3 EndPos;
    public Vector3 RelativeEndPos;
    public float BulletHalfZLength;
    public bool Exploded;
    public TargetableObject Target;

    public void Fire(Vector3 _start, Vector3 _end, float _startSpeed)
    {
        m_currentSpeed = _startSpeed;
        Trans.forward = _end - _start;
        Trans.position = _start;
        StartPos = _start;
        EndPos = _end;
        Exploded = false;
    }

    public void Update()
    {
        // For a ship target, the end point is recomputed from the target's transform each frame,
        // so the bullet tracks a moving ship.
        if(Target is ShipTargetableObject && Target != null)
        {
            EndPos = Target.transform.TransformPoint(RelativeEndPos);
            Trans.forward = (EndPos - Trans.position);
        }
        if(m_currentSpeed < Speed)
        {
            m_currentSpeed += Acceleration * Time.deltaTime;
        }
        Trans.position = Vector3.MoveTowards(Trans.position, EndPos, m_currentSpeed * Time.deltaTime);
        float zLength = 1;
        float distSqr = Vector3.SqrMagnitude(Trans.position - StartPos);
        // BulletHalfZLength holds the squared half length, so four times it is the squared full
        // length; with a half length of 6 that is 144, and at 6 units out distSqr is 36, giving a
        // z scale of 0.25.
        if (distSqr < BulletHalfZLength * 4)
        {
            zLength = distSqr / (BulletHalfZLength * 4);
        }
        Trans.localScale = new Vector3(1,1,zLength);
        // MoveTowards never passes EndPos, so arrival means being within about 0.03 units of it.
        if((Trans.position - EndPos).sqrMagnitude < .001)
        {
            Exploded = true;
        }
    }
}
