/*
 * Base for weapon resource gates that keeps the mount and owner stats. By default a resource is
 * always available and consuming it does nothing, until a subclass overrides that.
 */
using UnityEngine;

public abstract class RessourceManager : Photon.MonoBehaviour
{
    protected Mount m_mount;
    public Mount WeaponMount { get { return m_mount; } }
    protected StatsModifier m_ownerStats;

    public virtual void SyncStats(StatsModifier _ownerStats)
    {
        m_ownerStats = _ownerStats;
    }

    public virtual bool IsRessourceAvailable()
    {
        return true;
    }

    public virtual void ConsumeResource()
    {

    }

    public virtual void SetMount(Mount _mount)
    {
        m_mount = _mount;
    }
}
