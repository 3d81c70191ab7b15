/*
 * Switches off boost on each ship it hits and remembers those ships, so StopEffect can switch
 * boost back on for each one still alive and then forget them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableBoost : WeaponEffect
{
    protected Ship m_shipTarget;
    private List<Ship> m_disabledShips = new List<Ship>();

    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        m_shipTarget = _target.GetComponent<Ship>();
        if (m_shipTarget)
        {
            m_shipTarget.EnableBoost(false);
            m_disabledShips.Add(m_shipTarget);
        }
    }

    public override void StopEffect()
    {
        foreach (Ship ship in m_disabledShips)
        {
            // Skips ships destroyed since they were hit.
            if (ship)
            {
                ship.EnableBoost(true);
            }
        }
        m_disabledShips.Clear();
    }
}
