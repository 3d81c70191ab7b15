/*
 * Serializable weapon locking system settings: which target categories it accepts, and whether it
 * passes through. These are copied field by field to or from a WeaponLockingSystem.
 */
using System;
using UnityEngine;

[Serializable]
public class WLSGenTool
{
    public enum LockingSystemEnum
    {
        HUDWLS,
        SelfWLS,
        AOEWLS,
    }

  
    public bool Enemies;
    public bool Allies;
    public bool Ships;
    public bool Parts;
    public bool Miscs;

    public bool Passthrough;

    public WLSGenTool()
    {
    }


    #region Convert between WLS
    public virtual void CopyToWLS(ref WeaponLockingSystem _wls)
    {
        _wls.Enemies = Enemies;
        _wls.Allies = Allies;
        _wls.Ships = Ships;
        _wls.Parts = Parts;
        _wls.Miscs = Miscs;
        _wls.Passthrough = Passthrough;
    }

    /// <summary>
    /// This mirrors CopyToWLS over the same six flags, so copying out and back leaves both sides
    /// equal.
    /// </summary>
    public virtual void CopyFromWLS(WeaponLockingSystem _wls)
    {
        Enemies = _wls.Enemies;
        Allies = _wls.Allies;
        Ships = _wls.Ships;
        Parts = _wls.Parts;
        Miscs = _wls.Miscs;
        Passthrough = _wls.Passthrough;
    }
    #endregion
}
