/*
 * Fires instantly at locked targets. SyncStats creates each mode's graphic effect once, Update
 * refills a firing timer up to FireRate, and UpdateShooting spends that timer on a shot. A shot
 * shows the current mode's effect and calls UpdateHit on every ready locked target. Resources are
 * consumed by the local player, while hits run on the local player, the master client or both,
 * depending on the effect flags.
 */
using UnityEngine;

public class InstantWeapon : FiringSystem
{
    private GraphicFX m_yinGraphicFX;
    private GraphicFX m_yanGraphicFX;

    public override void SyncStats(StatsModifier _ownerStats)
    {
        // The m_statsSynched guard makes repeat calls do nothing, so the effects are instantiated
        // only once.
        if (!m_statsSynched)
        {
            m_statsSynched = true;
            base.SyncStats(_ownerStats);

            Transform graphicObj;
            GraphicFX graphicFX;
            bool isModeGuantriCompatible = WeaponMount.IsGuantriCompatible;
            // Index 0 is yin and 1 is yan; without Guantri compatibility only the yin effect is
            // made, leaving m_yanGraphicFX null.
            for (int i = 0; i < (isModeGuantriCompatible ? 2 : 1); ++i)
            {
                graphicObj = (i == 0 ? WeaponMount.CurrentMarkInfo.YinMode.MainFX : WeaponMount.CurrentMarkInfo.YanMode.MainFX);
                if (graphicObj)
                {
                    graphicFX = ((Transform)Instantiate(graphicObj)).GetComponent<GraphicFX>();
                    graphicFX.name = WeaponMount.Name;
                    graphicFX.transform.parent = transform;
                    graphicFX.transform.localPosition = Vector3.zero;
                    graphicFX.transform.localRotation = Quaternion.identity;
                    graphicFX.PosFollow = transform;
                    if (i == 0)
                        m_yinGraphicFX = graphicFX;
                    else
                        m_yanGraphicFX = graphicFX;
                }
            }            

            m_initialized = true;
        }
    }

    protected new void Update()
    {
        base.Update();
        // The timer may pass FireRate by one frame's delta and is clamped the next frame, so at
        // most one shot is ever banked.
        if (m_firingTimer < FireRate)
            m_firingTimer += Time.deltaTime;
        else if (m_firingTimer > FireRate)
            m_firingTimer = FireRate;
    }

    protected override void UpdateShooting()
    {
        if ((IsFiring || m_touched) && ResourcesAvailable())
        {
            if (m_firingTimer >= FireRate)
            {
                if (IsLocalPlayer)
                    WeaponMount.IsFiring = true;
                if (IsLocalPlayer)
                {
                    // Consume ressources (ammunitions, power, ect...)
                    for (int i = 0; i < FSResources.Length; ++i)
                    {
                        FSResources[i].ConsumeResource();
                    }
                }
                // Subtracting instead of zeroing keeps the overshoot, e.g. a timer of 0.53 with
                // FireRate 0.5 leaves 0.03, so the cadence doesn't drift with frame time.
                m_firingTimer -= FireRate;

                if (GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode))
					GetModeGraphicFX((int)WeaponMount.PartStats.CurrentMode).SetActive(true);

				TargetWeaponLockElement[] twle = WeaponMount.WLS.LockedTargets;

				if ((EffectDoneByLocalPlayer && IsLocalPlayer) || (!EffectDoneByLocalPlayer && PhotonNetwork.isMasterClient) || (EffectDoneByBoth && (PhotonNetwork.isMasterClient || IsLocalPlayer)))
				{
					// A non-local instance that applies hits spends the cooldown resource here,
					// because the consumption loop above ran only for the local player.
					if (!IsLocalPlayer && WeaponCooldownManager != null)
						WeaponCooldownManager.ConsumeResource();
					
					for (int i = 0; i < twle.Length; ++i)
					{
						if (twle[i] != null && twle[i].IsReady)
						{
							UpdateHit(twle[i].Target);
						}
					}
				}
                WeaponMount.UpdateShotAmount();
            }
        }
        else
        {
            // The firing flag is cleared only once input has been sent.
            if (IsLocalPlayer && WeaponMount.HasSentInput && WeaponMount.IsFiring)
            {
                WeaponMount.IsFiring = false;
            }
        }
    }

    public override void ResetCooldownActivation()
    {
        base.ResetCooldownActivation();

        // Acts only mid-cycle: an activation in progress is reset to Ready, anything else to
        // Cooldown.
        if (WeaponCooldownManager != null && !WeaponCooldownManager.InCooldown && !WeaponCooldownManager.IsReady)
        {
            if (WeaponCooldownManager.InActivation)
                WeaponCooldownManager.ResetActivation(CoolDownManager.CooldownState.Ready);
            else
                WeaponCooldownManager.ResetActivation(CoolDownManager.CooldownState.Cooldown);
        }
    }

    private GraphicFX GetModeGraphicFX(int _mode)
    {
        // Any mode other than 0 selects yan, which may be null.
        return (_mode == 0 ? m_yinGraphicFX : m_yanGraphicFX);
    }
}
