using UnityEngine;

public class DisableBoost : WeaponEffect
{
    protected Ship m_shipTarget;

    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        m_shipTarget = _target.GetComponent<Ship>();
        if (m_shipTarget)
        {
            m_shipTarget.EnableBoost(false);
        }
    }

    public override void StopEffect()
    {
        if (m_shipTarget)
        {
            m_shipTarget.EnableBoost(true);
        }
    }
}
