/*
 * Turns a weapon shot into an order for the allied carrier. Affect only sets the activated flag.
 * On later frames, Update sends the order chosen by CurrentCommandType while the weapon's cooldown
 * manager reports it in use, or drops the flag once the manager reports cooldown. Update also
 * looks up the ally carrier as soon as the owner's target ID is not -1.
 */
using UnityEngine;

public class CarrierCommand : WeaponEffect {

    private Carrier m_allyCarrier;


    public enum CommandType { BOOST_TURRETS, BOOST_PART_REGEN, CORE_PURGE,BOOST_GUNSHIP_REGEN};

    public CommandType CurrentCommandType;

    // Update is called once per frame
    void Update () {
        if (m_activated)
        {
            // EngageCommand clears the flag, so each activation sends at most one command.
            if (m_mount.MountedFS.WeaponCooldownManager.InUse)
            {
                EngageCommand();
            }
            else if(m_mount.MountedFS.WeaponCooldownManager.InCooldown)
            {
                m_activated = false;
            }
        }

        // The lookup is retried every frame until a carrier is found.
        if((m_allyCarrier==null)&&(m_shipMount.WLS.OwnerTargetID!=-1))
        {
            m_allyCarrier = ConnectedShipList.GetAllyCarrier(m_shipMount.WLS.OwnerTargetID);
        }

    }
    public override void Affect(TargetableObject _target, Vector3 _hitPos, Vector3 _hitDir, float _firerate)
    {
        SendCarrierCommand();
    }

    private void EngageCommand()
    {
        ///Be careful, should be only executed with local player!!!!!
        switch (CurrentCommandType)
        {
            case CommandType.BOOST_TURRETS:
                m_allyCarrier.BoostTurrets();
                break;
            case CommandType.BOOST_PART_REGEN:
                m_allyCarrier.BoostPartRegen();
                break;
            case CommandType.CORE_PURGE:
                m_allyCarrier.CastCorePurge();
                break;
            case CommandType.BOOST_GUNSHIP_REGEN:
                m_allyCarrier.BoostGunshipRegen();
                break;
            default:
                break;
        }
        m_activated = false;
    }

    [RPC]
    protected void SendCarrierCommand()
    {
        m_activated = true;
    }
}
