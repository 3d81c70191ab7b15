/*
 * Turns a hit into a sabotage of the enemy carrier. Affect only raises the activation flag, and
 * Update applies the chosen sabotage once the mount's cooldown manager reports the weapon in use.
 * If the manager is in cooldown first, the activation is dropped. The enemy carrier is looked up
 * lazily from the locking system's owner target ID, where -1 means none yet. Each activation
 * applies one sabotage and then clears the flag.
 */
using UnityEngine;

public class Sabotage : WeaponEffect {

    public enum SabotageType
    {
        FAKE_ALERT=0,
        SHUTDOWN_FORCE_FIELDS=1,
        DEACTIVATE_TURRETS=2,
        DECREASE_PART_REGEN=3
    }

    public SabotageType CurrentSabotageType = SabotageType.FAKE_ALERT;

    private Carrier m_enemyCarrier;

    private void Update()
    {
        if (m_activated)
        {
            if (m_mount.MountedFS.WeaponCooldownManager.InUse)
            {
                EngageSabotage();
            }
            else if (m_mount.MountedFS.WeaponCooldownManager.InCooldown)
            {
                m_activated = false;
            }
        }

        // The lookup repeats every frame until a carrier is found, then it stays cached.
        if (m_enemyCarrier == null && m_shipMount.WLS.OwnerTargetID != -1)
        {
            m_enemyCarrier = ConnectedShipList.GetEnemyCarrier(m_shipMount.WLS.OwnerTargetID);
        }
    }

    public override void Affect(TargetableObject _target, UnityEngine.Vector3 _hitPos, UnityEngine.Vector3 _hitDir, float _fireRate)
    {
        // This is called directly, not through an RPC, so only this copy is activated.
        SendSabotage();
    }

    void EngageSabotage()
    {
        switch (CurrentSabotageType)
        {
            case SabotageType.FAKE_ALERT:
                m_enemyCarrier.FakeAlert();
                break;
            case SabotageType.SHUTDOWN_FORCE_FIELDS:
                m_enemyCarrier.ShutDownForceFields();
                break;
            case SabotageType.DEACTIVATE_TURRETS:
                m_enemyCarrier.DisableTurrets(true);
                break;
            case SabotageType.DECREASE_PART_REGEN:
                m_enemyCarrier.DecreaseCarrierPartRegen();
                break;
            default:
                break;
        }
        m_activated = false;
    }

    [RPC]
    protected void SendSabotage()
    {
        m_activated = true;
    }
}
