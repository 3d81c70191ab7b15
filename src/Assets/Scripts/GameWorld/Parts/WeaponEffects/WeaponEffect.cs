/*
 * Base for the effects a weapon mount applies on hit. It stores the mount, the ship mount, the
 * damage types, the owner stats and a potency multiplier. SetMount fills these when a mount
 * attaches the effect. Start fills the damage types and ship mount from its own GameObject if they
 * are still missing, and SyncStats records the owner and its target ID. Subclasses override the
 * four-argument Affect and, where needed, StopEffect.
 */
using UnityEngine;

public abstract class WeaponEffect : Photon.MonoBehaviour 
{
	public float ActivationDelay;
	protected bool m_activated;
	protected DamageType m_dTypes; 
	protected Mount m_mount;
    protected ShipMount m_shipMount;
    protected StatsModifier m_ownerStats;
    /// <summary>
    /// This stays -1 until SyncStats runs.
    /// </summary>
    protected int OwnerTargetID = -1;

	protected float m_effectPotency = 1f;

    public int OwnerID
    {
        get 
        {
            // Gives -1 when no ship mount is attached.
            return (m_shipMount == null) ? -1 : m_shipMount.OwnerShip.TheOwner.ID;
        }
    }

    protected void Start()
    {
        if(m_dTypes == null)
        {
            m_dTypes = GetComponent<DamageType>();
        }

        if (m_shipMount == null)
        {
            m_shipMount = GetComponent<ShipMount>();
        }
    }

    public virtual void SyncStats(StatsModifier _ownerStats)
    {
        OwnerTargetID = _ownerStats.GetComponent<TargetableObject>().TargetID;
        m_ownerStats = _ownerStats;
    }

	public virtual void Affect(TargetableObject _target, float _fireRate)	
	{
		// Hits without a position or direction forward zero vectors to the full overload.
		Affect(_target, Vector3.zero, Vector3.zero, _fireRate);
	}

    public virtual void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _fireRate)
    {

    }

    public virtual void StopEffect()
    {

    }

    public virtual void SetMount(Mount _mount)
    {
        m_mount = _mount;

        if(m_dTypes == null)
        {
            // Damage types already found on this GameObject take priority over the mount's.
            m_dTypes = _mount.DamageTypes;
        }
    }

    public virtual void SetMount(ShipMount _shipMount)
    {
		// The ShipMount goes through the Mount overload first, so the mount and damage types get
		// set, and then it is kept as a ShipMount as well.
		SetMount((Mount)_shipMount);
        m_shipMount = _shipMount;
    }

	public virtual void SetEffectPotency(float _potency)
	{
		m_effectPotency = _potency;
	}

	public virtual void ResetPotency()
	{
		// A potency of 1 is the neutral default.
		m_effectPotency = 1f;
	}
}
