using UnityEngine;
using System.Reflection;

using DamageTypes = DamageTypeManager.DamageTypes;

// Something that soaks part of the damage a TargetableObject receives (TargetableObject.AddObjToAbsorbStack):
// the ratio of each hit of its damage types, up to its maximum (a negative maximum never runs out).
// The owner hears of what it soaked through its ReceivedDamage(float) method, if it has one.
public class AbsorbStack
{
    private int m_id;
    private Object m_owner;
    private float m_absorbedDamageRatio;
    private float m_maxAbsorbedDamage;
    private bool m_acceptCollisionDamage;
    private int[] m_dtypesID;
    private float m_absorbedDamage;

    public AbsorbStack(int _id, Object _owner, float _absRatio, float _maxAbsDmg, bool _acceptColDmg, int[] _dtypesID)
    {
        m_id = _id;
        m_owner = _owner;
        m_absorbedDamageRatio = _absRatio;
        m_maxAbsorbedDamage = _maxAbsDmg;
        m_acceptCollisionDamage = _acceptColDmg;
        m_dtypesID = _dtypesID;
    }

    // Takes its part out of _damage; true when this hit used it up (the rest of the hit goes to the next stacks)
    public bool AbsorbDamage(ref float _damage, DamageTypes[] _types)
    {
        // A used up stack, a hit of no damage, or a hit of a type it does not take leaves _damage
        // untouched.
        if (IsUsedUp || _damage <= 0f || !AbsorbsTypes(_types))
        {
            return false;
        }

        // The ratio is clamped to 0..1, so a hit never grows or turns negative. Ratio 0.3, maximum
        // 50 with 40 taken, hit 100: 30 is capped to 10, 90 goes on, and the stack is used up.
        float absorbed = _damage * Mathf.Clamp01(m_absorbedDamageRatio);
        if (m_maxAbsorbedDamage >= 0f)
        {
            absorbed = Mathf.Min(absorbed, m_maxAbsorbedDamage - m_absorbedDamage);
        }

        m_absorbedDamage += absorbed;
        _damage -= absorbed;

        NotifyOwner(absorbed);

        return IsUsedUp;
    }

    // Without a list it takes every hit; with one, hits whose types are all in it (and hits with no type)
    private bool AbsorbsTypes(DamageTypes[] _types)
    {
        if (m_dtypesID == null || _types == null)
        {
            return true;
        }

        for (int i = 0; i < _types.Length; i++)
        {
            // If one type is missing from the list, nothing is absorbed.
            if (System.Array.IndexOf(m_dtypesID, (int)_types[i]) == -1)
            {
                return false;
            }
        }
        return true;
    }

    private void NotifyOwner(float _absorbed)
    {
        if (_absorbed > 0f && m_owner != null)
        {
            // Looked up on every absorbing hit; the method may be private and must take a single
            // float.
            MethodInfo receivedDamage = m_owner.GetType().GetMethod("ReceivedDamage",
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(float) }, null);
            if (receivedDamage != null)
            {
                receivedDamage.Invoke(m_owner, new object[] { _absorbed });
            }
        }
    }

    private bool IsUsedUp
    {
        get { return m_maxAbsorbedDamage >= 0f && m_absorbedDamage >= m_maxAbsorbedDamage; }
    }

    public int ID
    {
        get { return m_id; }
    }

    public float AbsorbedDamageRatio
    {
        get { return m_absorbedDamageRatio; }
    }

    public bool AcceptCollisionDamage
    {
        get { return m_acceptCollisionDamage; }
    }
}
