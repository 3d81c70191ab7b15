/*
 * Adds ship-specific HUD markers, damage rules and status effects to a targetable object. Enemy
 * ships get a radar blip under the HUD radar holder. Each frame, UpdateIndicators checks the
 * range, UpdateLastKnownPosition decides where the marker sits, and UpdateGuiIndicator shows
 * either the blip or the screen marker and hides the other. Damage is ignored while the owning
 * ship is docked; otherwise it is cut by the ship's averaged resistances. Status effects go to a
 * NegativeEffectManager found in Start, and destruction raises a HUD alert and, on the master
 * client, records kill, assist and death stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipTargetableObject : TargetableObject
{
    public float RefreshBlipRate = 1f;
    protected float RefreshRadarRate = 1f;
    public Transform BlipIndicatorPrefab;
    private Ship m_ownerShip;
    private bool m_initLocalPlayer;
    protected RadarIndicator m_guiBlipIndicator;
    protected bool m_showBlip;
    protected Vector3 m_lastBlipPosition;
    protected float m_refreshBlipTimer;
    private NegativeEffectManager m_negEffectManager;

    protected override void Awake()
    {
        base.Awake();
        // Starts untargetable; while this flag stays set, Update keeps the radar blip hidden.
        this.m_unTargetable = true;
    }

    protected override void Start()
    {
        base.Start();
        // Registers itself with the manager. The Activate methods and ResetNegEffectTriggers call
        // the manager without checking that it was found.
        this.m_negEffectManager = base.GetComponent<NegativeEffectManager>();
        if (this.m_negEffectManager)
        {
            this.m_negEffectManager.SetOwnerTargetObj(this);
        }
    }

    protected override void InitPositioningSystem()
    {
        base.InitPositioningSystem();
        // A blip is built only for ships with a server team other than -1 that differs from the
        // current player's team, so friendly ships keep m_guiBlipIndicator null.
        if (((this.m_serverTeam != -1) && (ConnectedShipList.LocalPlayer != null)) && (this.m_currentPlayer.TeamID != this.m_serverTeam))
        {
            Transform radarHolder = Global.HudCamera.RadarHolder;
            Transform blip = (Transform) Object.Instantiate(this.BlipIndicatorPrefab, Vector3.zero, Quaternion.identity);
            blip.parent = radarHolder;
            blip.name = "GuiBlipIndicator " + base.TargetID;
            blip.transform.localScale = Vector3.one;
            this.m_guiBlipIndicator = blip.GetComponent<RadarIndicator>();
            this.m_guiBlipIndicator.BlipFrequency = this.RefreshBlipRate;
        }
    }

    public void InitTargetObjectToCurrentPlayerShip()
    {
        // When this is the target object of the current player's own ship, its screen and
        // off-screen markers are hidden.
        if (((this.m_currentPlayer.PlayerCurrentShip && (this.m_currentPlayer.PlayerCurrentShip.TargetObj == this)) && this.m_guiScreenIndicator.gameObject.activeInHierarchy))
        {
            this.m_guiScreenIndicator.Show(false);
            this.m_guiOffScreenIndicator.Show(false);
        }
        // Set whatever the outcome, so Update calls this only once per instance.
        this.m_initLocalPlayer = true;
    }

    private void Update()
    {
        base.Update();
        if (this.m_hasBeenInitialized)
        {
            if (!this.m_initLocalPlayer)
            {
                this.InitTargetObjectToCurrentPlayerShip();
            }
            // Repeated every frame so the owner never sees a screen marker on their own ship,
            // whatever UpdateIndicators turned on.
            if ((this.m_ownerShip && (this.m_ownerShip.TheOwner == PhotonNetwork.player)) && this.m_guiScreenIndicator.IsActive)
            {
                this.m_guiScreenIndicator.Show(false);
            }
            if ((this.m_unTargetable && this.m_guiBlipIndicator) && this.m_guiBlipIndicator.IsActive)
            {
                this.m_guiBlipIndicator.Show(false);
            }
        }
    }

    protected override void UpdateIndicators()
    {
        this.CheckPlayerCamera();
        // 422500 is 650 squared. The squared distance is first reduced by
        // MaxSquareDistanceBetweenLockingPoints, so a larger allowance extends the tracking range.
        if ((Vector3.SqrMagnitude(this.m_transform.position - this.m_currentPlayer.PlayerCurrentShip.transform.position) - this.MaxSquareDistanceBetweenLockingPoints) < 422500f)
        {
            this.UpdateCoordsOnScreen();
            if (this.m_playerCamera)
            {
                this.UpdateLastKnownPosition();
                // The screen marker goes at the last blip position, which lags behind for hidden
                // enemies. The off-screen arrow below uses the current transform instead.
                Vector3 position = this.m_playerCamera.WorldToViewportPoint(this.m_lastBlipPosition);
                position = AimingArea.ConvertViewPortToHudCameraPos(position);
                if (this.m_guiScreenIndicator)
                {
                    this.UpdateGuiIndicator(false, position);
                }
                if (this.m_guiOffScreenIndicator)
                {
                    this.UpdateOffScreenIndicator(this.m_hidden, this.m_playerCamera.transform.InverseTransformPoint(this.m_transform.position));
                }
            }
        }
        else
        {
            if (this.m_guiScreenIndicator && this.m_guiScreenIndicator.IsActive)
            {
                this.m_guiScreenIndicator.Show(false);
            }
            if (this.m_guiOffScreenIndicator && this.m_guiOffScreenIndicator.IsActive)
            {
                this.m_guiOffScreenIndicator.Show(false);
            }
            // UpdateGuiIndicator reads this flag to keep both markers hidden.
            this.m_outOfRange = true;
        }
    }

    protected void UpdateLastKnownPosition()
    {
        this.m_refreshBlipTimer += Time.deltaTime;
        // A blip replaces the screen marker only for hidden ships of another team.
        this.m_showBlip = (this.ServerTeam != this.m_currentPlayer.TeamID) && this.m_hidden;
        if (this.m_guiBlipIndicator)
        {
            this.m_guiBlipIndicator.BlipFrequency = this.RefreshBlipRate;
            this.m_guiBlipIndicator.FlickerTimer = this.m_refreshBlipTimer;
        }
        // Visible ships and teammates refresh the remembered position every frame. Hidden enemies
        // refresh only once the timer reaches RefreshRadarRate, and nothing refreshes while out of
        // bounds.
        if (((this.m_showBlip && (this.m_refreshBlipTimer >= this.RefreshRadarRate)) || !this.m_hidden) || (this.ServerTeam == this.m_currentPlayer.TeamID))
        {
            if (!this.m_outOfBounds)
            {
                this.m_lastBlipPosition = this.m_currentPosition;
            }
        }
        // Subtracting keeps the leftover: with RefreshBlipRate 1, a timer of 1.02 drops to 0.02.
        // The timer never exceeds RefreshBlipRate by more than one frame, so a RefreshRadarRate
        // set higher is never reached.
        if (this.m_refreshBlipTimer >= this.RefreshBlipRate)
        {
            this.m_refreshBlipTimer -= this.RefreshBlipRate;
        }
    }

    protected override void UpdateGuiIndicator(bool _hidden, Vector3 _position)
    {
        // Truncated to whole units and measured from the reported position, not the transform.
        int distance = (int) Vector3.Distance(this.m_currentPosition, this.m_currentPlayer.PlayerCurrentShip.transform.position);
        this.m_guiScreenIndicator.Name = this.Name;
        if (this.m_guiScreenIndicator)
        {
            this.m_guiScreenIndicator.Distance = distance;
        }
        // Only one of blip and screen marker is driven this frame; the other is switched off
        // below.
        RadarIndicator indicator = this.m_showBlip ? this.m_guiBlipIndicator : this.m_guiScreenIndicator;
        if (indicator)
        {
            indicator.transform.localPosition = _position;
            // Shown only when in bounds, in range, not destroyed on the server, and with the HUD
            // radar on. UpdateIndicators always passes false for _hidden.
            bool showIndicator = !this.m_outOfBounds && !this.m_outOfRange && (!_hidden && !this.m_serverCurrentIsDestroyed) && Global.HudCamera.Hud.ShowRadar;
            // Show is called only when the state changes, and never for the current player ship's
            // target object, which InitTargetObjectToCurrentPlayerShip hides.
            if ((this.m_currentPlayer.PlayerCurrentShip.TargetObj != this) && (showIndicator != indicator.IsActive))
            {
                indicator.Show(showIndicator);
            }
        }
        if (this.m_showBlip)
        {
            this.m_guiScreenIndicator.Show(false);
        }
        else if (this.m_guiBlipIndicator)
        {
            this.m_guiBlipIndicator.Show(false);
        }
    }

    public override void ReceiveDamage(float _damage, int _dealerPhotonPlayerID, int _dealerTargetID)
    {
        // Damage is dropped when there is no owner ship or the ship is docked.
        if (this.m_ownerShip && !this.m_ownerShip.Docked)
        {
            base.ReceiveDamage(_damage, _dealerPhotonPlayerID, _dealerTargetID);
        }
    }

    protected override float CalculteResistModifier(float _damage, DamageTypeManager.DamageTypes[] _types)
    {
        float resistModifier = 1f;
        // A null or empty type list leaves the multiplier at 1, so full damage passes.
        if ((_types != null) && (_types.Length > 0))
        {
            resistModifier = 0f;
            for (int i = 0; i < _types.Length; i++)
            {
                resistModifier += this.m_ownerShip.ShipStats.GetResistance(_types[i]);
            }
            // Resistances are percentages: they are averaged, reduced by the vulnerability
            // percentage and turned into a fraction. E.g. 20 and 40 average to 30, vulnerability
            // 50 makes that 15, and 100 damage becomes 85.
            resistModifier /= (float) _types.Length;
            resistModifier *= 1f - (this.VulnerabilityModifier * 0.01f);
            resistModifier *= 0.01f;
            resistModifier = 1f - resistModifier;
        }
        return (_damage * resistModifier);
    }

    public override void SetSpecialIndicator(bool _active)
    {
        base.SetSpecialIndicator(_active);
        if (this.m_guiBlipIndicator)
        {
            // Mirrors the flag onto the radar blip when one exists.
            this.m_guiBlipIndicator.ShowSpecialIndicator(_active);
        }
    }

    public virtual void IncreaseNegEffect(DamageTypeManager.StatusEffects _type, NegativeEffectManager.NegEffectPotency _potency, float _triggerValue)
    {
        if (this.m_negEffectManager)
        {
            this.m_negEffectManager.IncreaseNegEffect(_type, _potency, _triggerValue);
        }
        else
        {
            // Logs rather than throwing; the Activate methods below have no such check.
            Debug.LogError("Trying to incrase Negative effect on " + this.Name + ", but it has no NegativeEffectManager on it");
        }
    }

    public virtual void ActivateBlackHoleEffect()
    {
        this.m_negEffectManager.ActivateBlackHoleEffect();
    }

    public virtual void ActivateNovaEffect()
    {
        this.m_negEffectManager.ActivateNovaEffect();
    }

    public virtual void ActivateGenesisEffect()
    {
        this.m_negEffectManager.ActivateGenesisEffect();
    }

    public void ResetNegEffectTriggers()
    {
        this.m_negEffectManager.ResetTriggers();
    }

    protected override void Destroyed()
    {
        base.Destroyed();
        if (this.m_guiBlipIndicator != null)
        {
            this.m_guiBlipIndicator.Show(false);
        }
        // The alert flag is set when the destroyed ship is on a different team from the local
        // player.
        bool alert = ConnectedShipList.LocalPlayer.TeamID != this.m_serverTeam;
        string str = "Player " + this.Name + " has been destroyed";
        Global.HudCamera.Hud.Alert(str, alert);
        // Only the master client writes stats: entry 2 of m_lastDealers gets the kill, entries 1
        // and 0 get an assist each, and the ship's owner gets a death.
        if (PhotonNetwork.isMasterClient)
        {
            Global.GameStatsMngr.UpdateStat(this.m_lastDealers.At(2), GameStatsManager.GameStats.Kills, 1f);
            Global.GameStatsMngr.UpdateStat(this.m_lastDealers.At(1), GameStatsManager.GameStats.Assists, 1f);
            Global.GameStatsMngr.UpdateStat(this.m_lastDealers.At(0), GameStatsManager.GameStats.Assists, 1f);
            Global.GameStatsMngr.UpdateStat(this.m_ownerShip.TheOwner.ID, GameStatsManager.GameStats.Deaths, 1f);
        }
    }

    /// <summary>
    /// Casts status effect slot 8 to ShieldBurst, so that slot must hold one, and fires its blast
    /// with the received damage.
    /// </summary>
    [RPC]
    protected void SendActivateShieldBurst(float _damage)
    {
        ((ShieldBurst) this.m_statusEffects[8]).ActivateBlast(_damage);
    }

    public Ship OwnerShip
    {
        get
        {
            return this.m_ownerShip;
        }
        set
        {
            this.m_ownerShip = value;
        }
    }

    /// <summary>
    /// Returns the inherited list itself, so callers can change it in place.
    /// </summary>
    public List<AbsorbStack> AbsStack
    {
        get
        {
            return this.m_absorbStack;
        }
    }
}
