/*
 * Holds damage types with matching durations and passes them to a target along with the raw damage
 * in a single call.
 */
using UnityEngine;

public class DamageType : MonoBehaviour {

    public DamageTypeManager.DamageTypes[] DTypes;
    public float[] Times;

    public void Affect(TargetableObject _target,float _damage,int _dealerPhotonPlayerID,int _dealerTargetID)
    {
        _target.ReceiveDamageAndTypes(_damage, DTypes, Times,_dealerPhotonPlayerID,_dealerTargetID);
    }

    public void Reset()
    {
        System.Array.Resize(ref DTypes, 0);
        System.Array.Resize(ref Times, 0);
    }

    public void SetDTypes(DamageTypeManager.DamageTypes[] _dTypes)
    {
        DTypes = _dTypes;
        // When the lengths differ, Times is resized to match and every entry, old ones included,
        // is set to 3.
        if (Times.Length != DTypes.Length)
        {
            System.Array.Resize(ref Times, DTypes.Length);
            for (int i = 0; i < Times.Length; i++)
            {
                Times[i] = 3;
            }
        }

    }



}
