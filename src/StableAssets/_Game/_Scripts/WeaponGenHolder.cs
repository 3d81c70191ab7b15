/*
 * Editor-side holder for a weapon generator. It owns the current firing system tool and locking
 * system tool, finds the Yin and Yan holder of each of four marks under "MarkN", and destroys
 * effect components and holders on the tool's behalf. A change to CurrentFiringSystemEnum takes
 * effect through UpdateFiringSystemType, which swaps in the matching tool subclass while keeping
 * its data. The Convert methods fill the tools from existing runtime components.
 */
using System;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor as well, so the tools and holders are set up
/// while editing.
/// </summary>
[ExecuteInEditMode]
public class WeaponGenHolder : MonoBehaviour
{
    // Firing System
    public FiringSystemGenTool.FiringSystemEnum CurrentFiringSystemEnum;
    public FiringSystemGenTool FiringSystem;
    public WLSGenTool.LockingSystemEnum CurrentLockingSystemType;
    public WLSGenTool WLS;

    // Editor
    public bool FoldOutGeneralParams;

    // Markers
    public Transform[] YinHolders = new Transform[4]; // Marker1,2,3,4,
    public Transform[] YanHolders = new Transform[4]; // Marker1,2,3,4,

    void Awake()
    {
        FoldOutGeneralParams = true;
        // SetParent comes before UpdateFiringSystemType because the copy into the new tool carries
        // the parent over.
        if (FiringSystem == null)
            FiringSystem = new FiringSystemGenTool();
        FiringSystem.SetParent(this);
        UpdateFiringSystemType();
        if (WLS == null)
            WLS = new WLSGenTool();

        for (int i = 0; i < 4; i++)
        {
            YinHolders[i] = transform.Find("Mark" + (i + 1) +"/Yin");
            YanHolders[i] = transform.Find("Mark" + (i + 1) + "/Yan");
        }
    }


    void Start()
    {
    }

    /// <summary>
    /// Builds a fresh tool for the selected firing system, copies the current tool's data into it,
    /// makes it the current tool and then calls Init on it.
    /// </summary>
    public void UpdateFiringSystemType()
    {
        FiringSystemGenTool fs = null;
        switch (CurrentFiringSystemEnum)
        {
            case FiringSystemGenTool.FiringSystemEnum.Beam:
                fs = new BeamGenTool();
                break;

            case FiringSystemGenTool.FiringSystemEnum.LinecastWeapon:
                fs = new LinecastGenTool();
                break;

            case FiringSystemGenTool.FiringSystemEnum.ProjectileLauncher:
                fs = new ProjectileLauncherGenTool();
                break;

            case FiringSystemGenTool.FiringSystemEnum.InstantWeapon:
                fs = new InstantWeaponGenTool();
                break;

            case FiringSystemGenTool.FiringSystemEnum.ShortTimeBeam:
                fs = new ShortTimeBeamGenTool();
                break;
            default:
                fs = new FiringSystemGenTool();
                break;
        }

        FiringSystemGenTool.CopyFSGenTool(ref fs, FiringSystem);
        FiringSystem = fs;
        fs.Init();
    }

    /// <summary>
    /// DestroyImmediate is used so that removal works in edit mode, where Destroy is not allowed.
    /// </summary>
    public void DestroyWeaponEffectHolder(ref Transform _weHolder)
    {
        DestroyImmediate(_weHolder.gameObject);
    }

    public void DestroyWeaponEffectComponent(ref WeaponEffect _weaponEffect)
    {
        DestroyImmediate(_weaponEffect);
    }


    /// <summary>
    /// Matches the exact runtime type, so a subclass of one of these types falls to SelectAWeapon;
    /// the tool is rebuilt for the matched type before it reads the settings and links the existing
    /// effect components.
    /// </summary>
    public void ConvertFiringSystemClassToFSTool(FiringSystem _from)
    {
        Type fiType = _from.GetType();

        if (fiType == typeof(Beam))
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.Beam;
        }
        else if (fiType == typeof(LinecastWeapon))
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.LinecastWeapon;
        }
        else if (fiType == typeof(ProjectileLauncher))
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.ProjectileLauncher;
        }
        else if (fiType == typeof(ShortTimeBeam))
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.ShortTimeBeam;
        }
        else if (fiType == typeof(InstantWeapon))
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.InstantWeapon;
        }
        else
        {
            CurrentFiringSystemEnum = FiringSystemGenTool.FiringSystemEnum.SelectAWeapon;
        }
        UpdateFiringSystemType();
        
        FiringSystem.CopyFromFiringSystem(_from, true);
    }

    public void ConvertWLSToWLSTool(WeaponLockingSystem _from)
    {
        Type wlsType = _from.GetType();

        // A type that matches none of these leaves CurrentLockingSystemType unchanged, and WLS
        // still copies from the component.
        if (wlsType == typeof(HUDWLS))
        {
            CurrentLockingSystemType = WLSGenTool.LockingSystemEnum.HUDWLS;
        }
        else if (wlsType == typeof(SelfWLS))
        {
            CurrentLockingSystemType = WLSGenTool.LockingSystemEnum.SelfWLS;
        }
        else if (wlsType == typeof(AOEWLS))
        {
            CurrentLockingSystemType = WLSGenTool.LockingSystemEnum.AOEWLS;
        }

        WLS.CopyFromWLS(_from);
    }
}
