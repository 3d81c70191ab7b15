/*
 * Makes a multi-phase weapon jump back to a chosen phase a limited number of times before letting
 * it carry on.
 */
using UnityEngine;

public class GoToPhase : WeaponEffect
{
    private MultiPhaseWeapon m_phaseWeapon;
    public int RepeatAmount=0;
    private int m_repeatCounter; 
    public int TargetPhaseID; 
	// Use this for initialization
	void Awake () {
        m_repeatCounter = RepeatAmount;
	}
    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _firerate)
    {
        // With RepeatAmount 2, the first two hits jump and the third refills the counter without
        // jumping, which starts the cycle again.
        if (m_repeatCounter > 0)
        {
            Debug.Log("Repeat Phase" + TargetPhaseID);
            ((MultiPhaseWeapon)m_mount.MountedFS).CurrentPhaseIndex = TargetPhaseID-1;
            --m_repeatCounter;
        }
        else
        {
            m_repeatCounter = RepeatAmount;
        }
    }
    
}
