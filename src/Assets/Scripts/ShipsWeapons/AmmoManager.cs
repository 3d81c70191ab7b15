/*
 * Tracks a weapon mount's ammunition, keeping the count and maximum on the mount itself rather
 * than in this component. Update calls LateInit every frame until the mount has an owner, then
 * caches whether that owner carries a Ship component. ConsumeResource deducts ammo per shot and
 * scales the cost by the ship's AmmoUseMultiplier only when one was found. It also keeps the
 * mounted part's empty-ammo flag in step with the count.
 */
using UnityEngine;

public class AmmoManager : RessourceManager
{
    public int AMMO_CONSUMPTION = 1; // Per roundSecond of firing
    protected float m_sendAmmoTimer = 0.0f;

    private bool m_isOnShip = false;
    private Ship m_ship;

    private bool m_lateInit = false;

    public int AmmoCount
    {
        get { return WeaponMount.AmmoCount; }
        set { WeaponMount.AmmoCount = value; }
    }

    public int MaxAmmo
    {
        get { return WeaponMount.MaxAmmo; }
    }

    public override void SyncStats(StatsModifier _ownerStats)
    {
        base.SyncStats(_ownerStats);
    }

    protected void Start()
    {
        m_sendAmmoTimer = 0.0f;
    }

    protected void LateInit()
    {
        if (WeaponMount.Owner)
        {
            m_lateInit = true;
            m_ship = WeaponMount.Owner.GetComponent<Ship>() as Ship;

            m_isOnShip = m_ship != null;
        }
    }

    protected void Update()
    {
        // LateInit sets m_lateInit only once WeaponMount.Owner exists, so this retries on every
        // frame until an owner is assigned.
        if(!m_lateInit && WeaponMount)
        {
            LateInit();
        }

        m_sendAmmoTimer += Time.deltaTime;

        UpdateProperties();
    }

    protected void UpdateProperties()
    {
        if(m_lateInit && WeaponMount.IsLocalPlayer)
        {
            if (m_sendAmmoTimer > 0.1f)
            {
                m_sendAmmoTimer = 0.0f;
            }

        }
    }

    public override bool IsRessourceAvailable()
    {
        // Compares against the unscaled AMMO_CONSUMPTION; the ship multiplier is applied only when
        // ammo is actually consumed.
        return AmmoCount >= AMMO_CONSUMPTION;
    }

    public override void ConsumeResource()
    {
        // The multiplier can only raise the cost. With a base of 1 and a multiplier of 2.5,
        // (int)2.5 is 2, so 2 is deducted; with 0.5, (int)0.5 is 0 and Max keeps the cost at 1.
        AmmoCount -= (m_isOnShip ? Mathf.Max(AMMO_CONSUMPTION, (int)(AMMO_CONSUMPTION * m_ship.AmmoUseMultiplier)) : AMMO_CONSUMPTION);

        // The flag is written only when it changes, so a count pushed below zero still reads as
        // empty.
        if (AmmoCount <= 0 && !WeaponMount.MountedFS.IsEmptyAmmo)
        {
            WeaponMount.MountedFS.IsEmptyAmmo = true;
        }
        else if (AmmoCount > 0 && WeaponMount.MountedFS.IsEmptyAmmo)
        {
            WeaponMount.MountedFS.IsEmptyAmmo = false;
        }
    }

    public override void SetMount(Mount _mount)
    {
        base.SetMount(_mount);
    }
}
