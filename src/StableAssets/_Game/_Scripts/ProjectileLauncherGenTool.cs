/*
 * Holds editable projectile-launcher settings and copies them to and from a ProjectileLauncher.
 * Each copy method first lets the base class copy the shared firing-system fields, then copies the
 * launcher-specific ones. Both copy methods cast the firing system to ProjectileLauncher, so
 * passing any other FiringSystem type throws InvalidCastException. Init adds a required Yin target
 * on top of the base initialisation.
 */
using UnityEngine;

public class ProjectileLauncherGenTool : FiringSystemGenTool
{
    public bool UseSameProjectile;

    /// <summary>
    /// The default of 1 is copied straight to the launcher with no range check.
    /// </summary>
    public int NB_YinProjectilesInstantiate = 1;
    public int NB_YanProjectilesInstantiate = 1;

    public bool UseMaxLaunchedProjectile;
    public int MaxLaunchedProjectiles;
    public bool DestroyOlderProjectileOnOver;

    public bool AimingHead;

    public int YinNbProjectilesPerTarget = 1;
    public int YanNbProjectilesPerTarget = 1;


    // Editor
    public bool ProjectileParamsFoldOut = true;

    public ProjectileLauncherGenTool()
    {
    }

    public override void Init()
    {
        base.Init();
        // This is assigned after base.Init, so it holds even if the base sets the same flag.
        YinTargetRequired = true;
    }

    public override void CopyToFiringSystem(ref FiringSystem _to)
    {
        base.CopyToFiringSystem(ref _to);
        ProjectileLauncher pl = (ProjectileLauncher)_to;
        
        pl.UseSameProjectile = UseSameProjectile;
        pl.NB_YinProjectilesInstantiate = NB_YinProjectilesInstantiate;
        pl.NB_YanProjectilesInstantiate = NB_YanProjectilesInstantiate;
        // The plural tool field maps onto the launcher's singular MaxLaunchedProjectile, and the
        // reverse copy below maps it back.
        pl.MaxLaunchedProjectile = MaxLaunchedProjectiles;
        pl.DestroyOlderProjectileOnOver = DestroyOlderProjectileOnOver;
        pl.YinNbProjectilesPerTarget = YinNbProjectilesPerTarget;
        pl.YanNbProjectilesPerTarget = YanNbProjectilesPerTarget;
        pl.AimingHead = AimingHead;
    }

    public override void CopyFromFiringSystem(FiringSystem _from, bool _linkWeaponEffects = false)
    {
        base.CopyFromFiringSystem(_from, _linkWeaponEffects);

        ProjectileLauncher pl = (ProjectileLauncher)_from;

        UseSameProjectile = pl.UseSameProjectile;
        NB_YinProjectilesInstantiate = pl.NB_YinProjectilesInstantiate;
        NB_YanProjectilesInstantiate = pl.NB_YanProjectilesInstantiate;
        MaxLaunchedProjectiles = pl.MaxLaunchedProjectile;
        DestroyOlderProjectileOnOver = pl.DestroyOlderProjectileOnOver;
        YinNbProjectilesPerTarget = pl.YinNbProjectilesPerTarget;
        YanNbProjectilesPerTarget = pl.YanNbProjectilesPerTarget;
        AimingHead = pl.AimingHead;
    }
}
