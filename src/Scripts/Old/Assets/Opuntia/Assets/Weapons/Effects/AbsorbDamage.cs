/*
 * Soaks damage on behalf of the owner ship. The first Affect after a stop adds this effect to the
 * ship's absorb stack, and ReceivedDamage adds up the damage it is given. StopEffect removes the
 * stack entry unless the effect already burst by reaching the cap; a burst also reports its own
 * end to the mounted firing system.
 */
using UnityEngine;

public class AbsorbDamage : WeaponEffect
{
    protected float m_absorbedDamage;
    public float MaxAbsorbedDamage = 200;
    public float AbsorbDamageRatio;
    protected bool m_absorbStarted;
    protected int m_absorbStackID;
    public bool BoostWeaponEffectPotency;
    protected bool m_bursted;
    protected ShipTargetableObject m_ownerShip;

    private void Start()
    {
        base.Start();
        m_absorbedDamage = 0;
    }

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
        // Affect and StopEffect both use this ship, so stats must be synced before either of them
        // runs.
        m_ownerShip = _ownerStats.GetComponent<ShipTargetableObject>();
    }

    private void Update()
    {
    }

    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _firerate)
    {
        if (!m_absorbStarted)
        {
            // Registering only once per activation stops repeated Affect calls from adding
            // duplicate entries; StopEffect removes the entry by the returned ID.
            m_absorbStackID = m_ownerShip.AddObjToAbsorbStack(this, AbsorbDamageRatio, MaxAbsorbedDamage);
        }
        m_absorbStarted = true;
    }

    public override void StopEffect()
    {
        m_absorbStarted = false;
        if (!m_bursted)
        {
            m_ownerShip.RemoveObjectFromAbsorbStack(m_absorbStackID);
        }
        m_bursted = false;

        if (BoostWeaponEffectPotency)
        {
            // The filled fraction becomes the potency of the weapon effects: for example, 150
            // absorbed of 200 gives 0.75.
            m_shipMount.MountedFS.SetWeaponEffectsPotency(m_absorbedDamage / MaxAbsorbedDamage);
        }
        m_absorbedDamage = 0;
    }

    public void ReceivedDamage(float _damage)
    {
        m_absorbedDamage += _damage;
        if (m_absorbedDamage >= MaxAbsorbedDamage)
        {
            m_bursted = true;
            // Clamping to the cap keeps the potency ratio at 1 or below.
            m_absorbedDamage = MaxAbsorbedDamage;
            m_shipMount.MountedFS.EffectHasEnded(this);
        }
    }
}
