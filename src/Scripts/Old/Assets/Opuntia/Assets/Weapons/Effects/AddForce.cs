/*
 * Pulls a hit ship, pushes it or shoves it sideways by adding a stacked force to its
 * CumulativeForce component. The force is applied only where that component reports the local
 * player. ForceType chooses the direction from this effect's position relative to the target.
 */
using UnityEngine;

public class AddForce : WeaponEffect
{
    public enum ForceTypes { Tractor, Push, Lateral};
    public ForceTypes ForceType;
    public Vector3 PerpendicularVector;
    private int m_sourceID=-1;
    public float BaseIntensity=100;
    public float MinIntensity = 10;
    public float MaxIntensity = 1000;

    public override void Affect(TargetableObject _target,Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {
        if ((_target != null) && (!_target.IsTargetDestroyed) && (_target is ShipTargetableObject))
        {
            CumulativeForce force = _target.GetComponent<CumulativeForce>();
            if (force == null) { _target.gameObject.AddComponent<CumulativeForce>(); }
            if ((force != null) && (force.IsLocalPlayer))
            {
                Vector3 intensity = CalculateForceType(_target.transform.position);
                // The raw vector's length is clamped and then scaled. With a 5-unit separation,
                // Min 10 and Base 100, the force is 10 × 100 = 1000 along the direction.
                intensity = intensity.normalized* Mathf.Clamp(intensity.magnitude,MinIntensity,MaxIntensity) * BaseIntensity;
                // The ID returned by the previous call is passed back in, starting from -1.
                m_sourceID =force.AddStack(m_sourceID, intensity, _fireRate);
            }
        }
    }


    private Vector3 CalculateForceType(Vector3 _targetPos)
    {
        Vector3 result = Vector3.zero;
        if(ForceType== ForceTypes.Tractor)
        {
            result = transform.position - _targetPos;
        }
        else if(ForceType== ForceTypes.Push)
        {
            result = -(transform.position - _targetPos);
        }
        else if(ForceType== ForceTypes.Lateral)
        {
            // Crossing the separation with PerpendicularVector gives a sideways direction whose
            // length also depends on the angle between the two vectors.
            result = Vector3.Cross(transform.position - _targetPos,PerpendicularVector);
        }
        return result;
    }

}
