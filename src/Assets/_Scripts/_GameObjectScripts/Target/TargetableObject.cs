/*
 * Makes a networked scene object targetable: it tracks health, timed damage types with combos,
 * status effects, supply effects and the player's HUD indicators. Start caches components and
 * builds the effect children. Each Update first sets up the indicators once a local player ship
 * exists, then refreshes the indicators and syncs health between the master client and the others.
 * It also advances the damage-type timers; the master sends dirty damage-type state to other
 * clients through SendDamageTypes at most every half second. Damage enters through
 * ReceiveDamageAndTypes, which passes it through absorbers, resistance and the multiplier before
 * it touches health. SendHealthString packages health, supply flags and dealers, and raises
 * destruction when health reaches zero.
 */
using UnityEngine;
using System.Reflection;

using System.Collections.Generic;

using DamageTypes = DamageTypeManager.DamageTypes;
using StatusEffects = DamageTypeManager.StatusEffects;

public class TargetableObject : Photon.MonoBehaviour
{
    /// <summary>
    /// Count sizes the per-supply arrays. Refresh (index 0) is a shared flag that Supply raises
    /// alongside whichever specific supply was given.
    /// </summary>
    public enum SupplyTypes { Refresh, Shield, Ammo, Energy, Count }

    #region Variables

    /// <summary>
    /// Seconds between distance refreshes on the screen indicator. It is also used as the tolerance
    /// in AddDamageType and SendDamageTypes when comparing damage-type timers.
    /// </summary>
    private const float INDICATOR_INFO_TIME = 0.1f;

    /// <summary>
    /// InitPositioningSystem picks the ally or enemy pair by comparing teams; a null prefab means
    /// that indicator is never created.
    /// </summary>
    public Transform ScreenAllyIndicatorPrefab;
    public Transform ScreenEnemyIndicatorPrefab;
    public Transform OffScreenAllyIndicatorPrefab;
    public Transform OffScreenEnemyIndicatorPrefab;

    /// <summary>
    /// Used in the indicator object names and as the first field of the string built by
    /// SendHealthString.
    /// </summary>
    public int TargetID;
    public string Name;
    /// <summary>
    /// -1 means no point is selected, and readers then fall back to point 0. UpdateCoordsOnScreen
    /// sets it to the visible point closest to the HUD center.
    /// </summary>
    public int SelectedLockablePointIndex;
    /// <summary>
    /// Lockable point nearest the local ship in world distance; it gives the position and distance
    /// when no point qualifies as visible.
    /// </summary>
    private int m_closestLockablePtIndexToPlayer;
    
    // LockableStuff
    public Vector3[] LockablePoints = new[] { Vector3.zero };
    public Vector3[] LockRefPoints = new[] { Vector3.zero };

    /// <summary>
    /// Largest squared distance between any two lockable points, computed once in Start. Starts at
    /// 0 and stays 0 for objects with a single point.
    /// </summary>
    protected float m_maxSquareDistanceBetweenLockingPoints;

    /// <summary>
    /// Read only in Start, which squares it into m_squareRenderDistance; changing it later has no
    /// effect. The default 650 gives 422500.
    /// </summary>
    public float RenderDistance = 650f;
    protected float m_squareRenderDistance;
    
    // Object placement
    protected Vector3 m_currentPosition;
    protected Vector3 m_lastKnownPosition;

    /// <summary>
    /// HUD position of each lockable point, one slot per point; allocated in InitPositioningSystem,
    /// so UpdateIndicators may index it only after initialization.
    /// </summary>
    [SerializeField]
    protected Vector3[] m_coordsOnScreen;

    // Health and supplies
    public bool HealthSuppliesChanged;
    /// <summary>
    /// Upper bound for both health copies in ReceiveDamageAndTypes, so negative damage (healing)
    /// cannot push health above it.
    /// </summary>
    [SerializeField]
    protected float m_maxHealth;

    /// <summary>
    /// Authoritative on the master client. On other clients UpdateHealth overwrites it each frame
    /// with m_serverCurrentHealth.
    /// </summary>
    protected float m_health;
    protected string m_healthString;

    /// <summary>
    /// Health as the master reports it. Clients receive it through SendHealth; the master mirrors
    /// m_health into it until the object is destroyed.
    /// </summary>
    [SerializeField]
    protected float m_serverCurrentHealth;

    /// <summary>
    /// Health at the most recent SendHealthString call.
    /// </summary>
    protected float m_lastSentHealth;

    /// <summary>
    /// Set when SendHealthString sees health at or below zero, cleared by Revive, and mirrored to
    /// all peers through SendIsDestroyed. While it is set, the master stops copying m_health into
    /// the server copy.
    /// </summary>
    protected bool m_serverCurrentIsDestroyed;
    /// <summary>
    /// Set by SetSpecialIndicator. While it is true, UpdateCoordsOnScreen skips the occlusion
    /// linecast, so obstacles cannot hide a focused target.
    /// </summary>
    protected bool m_isFocused;

    protected TargetIndicator m_guiScreenIndicator;
    protected RadarIndicator m_guiOffScreenIndicator;
    protected Rect m_offScreenRectangle;

    /// <summary>
    /// Both flags start true for each frame and are ANDed over all lockable points, so each stays
    /// true only when every point fails that check.
    /// </summary>
    protected bool m_outOfBounds;
    protected bool m_outOfRange;

    /// <summary>
    /// -1 means no team is assigned yet; InitPositioningSystem does nothing until ServerTeam is
    /// set.
    /// </summary>
    protected int m_serverTeam = -1;

    /// <summary>
    /// Applied after absorption and resistance, and only to positive damage.
    /// </summary>
    protected float m_damageMultiplier = 1;

    // Player
    protected PlayerSystem m_currentPlayer;
    /// <summary>
    /// Re-read from the ship's camera each frame by CheckPlayerCamera.
    /// </summary>
    protected Camera m_playerCamera;

    // Timers
    protected float m_sendTimer;

    // If object has been initialized
    protected bool m_hasBeenInitialized;

    protected bool m_stealth;
    /// <summary>
    /// When true, Update hides both indicators instead of updating them.
    /// </summary>
    protected bool m_unTargetable;
    protected bool m_unControlable;
    /// <summary>
    /// True only when every lockable point is hidden, either beyond radar range or blocked by an
    /// obstacle.
    /// </summary>
    [SerializeField]
    protected bool m_hidden;

    // Distance to locally controlled ship
    protected float m_distanceWithLocalPlayer = float.PositiveInfinity;

    #region DAMAGE TYPES

    /// <summary>
    /// When false, the four damage-type slots stay null and AddDamageType does nothing. The null
    /// checks in the update, send and receive loops exist for this case.
    /// </summary>
    public bool DamageTypesEnabled = true;

    /// <summary>
    /// Accumulated damage a threshold-based type needs before it is applied as a damage-type
    /// instance.
    /// </summary>
    public float DTypeTriggerThreshold = 100f;
    /// <summary>
    /// One row per damage type. Column 0 holds accumulated damage; column 1 holds the seconds left
    /// before the master drops that accumulation, reset to 5 on every hit.
    /// </summary>
    protected float[,] m_dTypeTriggerDamages = new float[15, 2];
    /// <summary>
    /// One row per damage type with five one-second slots used as a ring buffer, so a row sums to
    /// roughly the last five seconds of damage. CheckForCombos reads these sums.
    /// </summary>
    protected float[,] m_dTypeDamages = new float[15, 5];
    protected float m_dTypeDamageTimer;
    protected int m_dTypeDamageCounter;
    /// <summary>
    /// Four concurrent damage-type slots. A slot counts as active while its Timer is above zero.
    /// </summary>
    protected DTypeInstance[] m_dTypes = new DTypeInstance[4];
    /// <summary>
    /// Damage-type ids in order of application, used for display positions. AddDamageTypeAt adds an
    /// id and DTypeEnded removes it.
    /// </summary>
    protected List<int> m_dTypesOrder = new List<int>();
    /// <summary>
    /// Dirty flag. UpdateDamageTypes on the master sends state only while it is set and clears it
    /// after sending.
    /// </summary>
    protected bool m_refreshDTypes;
    protected float m_dtypeSendTimer;

    /// <summary>
    /// One entry per StatusEffects value, indexed by the enum value and filled from the child
    /// objects built in InitStatusEffects.
    /// </summary>
    protected StatusEffect[] m_statusEffects = new StatusEffect[13];
    protected List<int> m_statusEffectOrder = new List<int>(13);
    /// <summary>
    /// Post-incremented per absorber added, so ids are not reused while this object lives.
    /// </summary>
    protected int m_nextAbsSTackID;
    protected List<AbsorbStack> m_absorbStack = new List<AbsorbStack>();
    
    /// <summary>
    /// Only read and written through VulnerabilityModifier here.
    /// </summary>
    protected float m_vulnerabilityMultiplier;
    
    #endregion // End Damage Types

    #region Stats

    /// <summary>
    /// Optional. When present, its RecoverySpeed speeds up damage-type timers in UpdateDamageTypes.
    /// </summary>
    protected Stats m_stats;

    #endregion // End Stats

    #region Supplies
    protected GraphicFX[] m_suppliesFX = new GraphicFX[(int)SupplyTypes.Count];
    /// <summary>
    /// One slot more than Count. SendHealthString reads the Shield, Ammo and Energy flags and then
    /// clears every slot.
    /// </summary>
    protected bool[] m_suppliesRefreshed = new bool[(int)SupplyTypes.Count + 1];

    #endregion // End Supplies

    /// <summary>
    /// Capacity of 3 is passed to the constructor. A dealer is pushed only when it differs from the
    /// current top, so repeated hits by one player leave a single entry.
    /// </summary>
    protected DealerStack m_lastDealers = new DealerStack(3);
    /// <summary>
    /// Dealer target ids gathered since the last SendHealthString, kept free of duplicates and
    /// cleared by each call.
    /// </summary>
    protected List<int> m_dealersSinceLastSend = new List<int>();

    /// <summary>
    /// Optional child, kept inactive until Destroyed plays it.
    /// </summary>
    protected GraphicFX m_deathExplosion;
    private float m_guiIndicatorInfoTimer;

    /// <summary>
    /// Indexed by DamageTypes value, matching the 15 rows of the damage arrays; entries with no
    /// matching child stay null.
    /// </summary>
    protected GraphicFX[] m_comboFX = new GraphicFX[15];

    /// <summary>
    /// Cached in Awake, which Unity runs before Start, so every later method can rely on it.
    /// </summary>
    protected Transform m_transform;
    #endregion END Variables

    #region Initialization

    protected virtual void Awake()
    {
        m_transform = transform;
    }
    /// <summary>
    /// InitStatusEffects and InitSupplyFX instantiate prefabs as children, and their Find calls
    /// depend on those children existing. The death explosion is optional.
    /// </summary>
    protected virtual void Start()
    {
        m_squareRenderDistance = RenderDistance * RenderDistance;
        m_serverCurrentIsDestroyed = false;
        
        m_stats = GetComponent<Stats>();

        InitDTypes();
        InitStatusEffects();
        InitSupplyFX();
        InitComboFX();
        InitDistanceBetweenLockingPoints();

        Transform deathExplosion = m_transform.Find("DeathExplosion");
        if (deathExplosion)
        {
            m_deathExplosion = deathExplosion.GetComponent<GraphicFX>();
            m_deathExplosion.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called from Update every frame until it succeeds. It needs a team other than -1 and a local
    /// player; m_hasBeenInitialized is set only inside the local-player branch, so a missing player
    /// simply means another try next frame.
    /// </summary>
    protected virtual void InitPositioningSystem()
    {
        if (m_serverTeam != -1)
        {
            m_offScreenRectangle = Global.OffScreenRectangle;

            if (ConnectedShipList.LocalPlayer)
            {
                Transform radarHolder = Global.HudCamera.RadarHolder;
                Transform screenIndicatorPrefab = null;
                Transform offScreenIndicatorPrefab = null;
                m_currentPlayer = ConnectedShipList.LocalPlayer;

                // An object on the local player's team gets the ally prefabs; any other team gets
                // the enemy prefabs.
                if (m_currentPlayer.TeamID == m_serverTeam)
                {
                    screenIndicatorPrefab = ScreenAllyIndicatorPrefab;
                    offScreenIndicatorPrefab = OffScreenAllyIndicatorPrefab;
                }
                else
                {
                    screenIndicatorPrefab = ScreenEnemyIndicatorPrefab;
                    offScreenIndicatorPrefab = OffScreenEnemyIndicatorPrefab;
                }

                if (screenIndicatorPrefab)
                {
                    // Spawned at an off-screen point until UpdateGuiIndicator places it. The local
                    // scale is reset after parenting because setting transform.parent keeps the
                    // world scale.
                    var screenIndicator = (Transform)Instantiate(screenIndicatorPrefab, new Vector3(-10, -10, -10), Quaternion.identity);
                    screenIndicator.parent = radarHolder;
                    screenIndicator.name = "GuiScreenIndicator " + TargetID;
                    m_guiScreenIndicator = screenIndicator.GetComponent<TargetIndicator>();
                    m_guiScreenIndicator.Name = Name;
                    m_guiScreenIndicator.transform.localScale = Vector3.one;
                }

                if (offScreenIndicatorPrefab)
                {
                    var offScreenIndicator = (Transform)Instantiate(offScreenIndicatorPrefab, radarHolder.position, Quaternion.identity);
                    offScreenIndicator.parent = radarHolder;
                    offScreenIndicator.name = "GuiOffScreenIndicator " + TargetID;
                    m_guiOffScreenIndicator = offScreenIndicator.GetComponent<RadarIndicator>();
                    m_guiOffScreenIndicator.transform.localScale = Vector3.one;
                }

                // Sized to the lockable points before the initialized flag is set, because
                // UpdateIndicators indexes this array.
                m_coordsOnScreen = new Vector3[LockablePoints.Length];
                m_hasBeenInitialized = true;
            }
        }
    }

    /// <summary>
    /// Fills the four slots only when damage types are enabled; otherwise the slots stay null.
    /// </summary>
    protected void InitDTypes()
    {
        if (DamageTypesEnabled)
        {
            for (int i = 0; i < m_dTypes.Length; i++)
            {
                m_dTypes[i] = new DTypeInstance();
            }
        }
    }
    
    protected void InitStatusEffects()
    {
        // Loads the prefab from Resources and parents it with a zeroed local pose. Each
        // StatusEffects value needs a child with that enum name, because the loop calls
        // GetComponent on every Find result.
        Transform statusEffects = (Transform)Instantiate(Resources.Load("_Others/StatusEffects", typeof(Transform)));
        statusEffects.name = "StatusEffects";
        statusEffects.parent = m_transform;
        statusEffects.transform.localPosition = Vector3.zero;
        statusEffects.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < m_statusEffects.Length; i++)
        {
            statusEffects = transform.Find("StatusEffects/" + ((StatusEffects)i));
            m_statusEffects[i] = statusEffects.GetComponent<StatusEffect>();

            if (m_statusEffects[i])
            {
                m_statusEffects[i].Init(this);
            }
        }
    }

    /// <summary>
    /// Children are looked up by SupplyTypes name. A missing child leaves its slot null, and
    /// UpdateSupplies skips null slots.
    /// </summary>
    protected void InitSupplyFX()
    {
        Transform supplyFX = (Transform)Instantiate(Resources.Load("_FX/SupplyFX", typeof(Transform)));
        supplyFX.name = "SupplyFX";
        supplyFX.parent = m_transform;
        supplyFX.transform.localPosition = Vector3.zero;
        supplyFX.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < m_suppliesFX.Length; i++)
        {
            supplyFX = m_transform.Find("SupplyFX/" + ((SupplyTypes)i));
            if (supplyFX != null)
            {
                m_suppliesFX[i] = supplyFX.GetComponent<GraphicFX>();
            }
        }
    }

    /// <summary>
    /// Nothing is instantiated here. The ComboFX children named "&lt;DamageType&gt;FX" must already
    /// be in the object's hierarchy; any that are missing leave null entries.
    /// </summary>
    protected void InitComboFX()
    {
        for (int i = 0; i < m_comboFX.Length; i++)
        {
            Transform comboFX = m_transform.Find("ComboFX/" + ((DamageTypes)i) + "FX");
            if (comboFX)
            {
                m_comboFX[i] = comboFX.GetComponent<GraphicFX>();
            }
        }
    }

    /// <summary>
    /// Checks every pair of points once. For example, points (0,0,0), (3,4,0) and (0,8,0) give
    /// squared distances 25, 64 and 25, so the maximum is 64.
    /// </summary>
    protected virtual void InitDistanceBetweenLockingPoints()
    {
        if (LockablePoints != null && LockablePoints.Length > 1)
        {
            float tempSquareDist = 0;
            for (int i = 0; i < LockablePoints.Length; i++)
            {
                for (int j = i + 1; j < LockablePoints.Length; j++)
                {
                    tempSquareDist = Vector3.SqrMagnitude(LockablePoints[i] - LockablePoints[j]);
                    if (tempSquareDist > m_maxSquareDistanceBetweenLockingPoints)
                    {
                        m_maxSquareDistanceBetweenLockingPoints = tempSquareDist;
                    }
                }
            }
        }
    }

    #endregion End Initiatlization

    #region Updating

    /// <summary>
    /// Health and damage types update even before the indicators exist; only the indicator work
    /// waits for initialization.
    /// </summary>
    protected virtual void Update()
    {
        if (m_hasBeenInitialized)
        {
            // Update indicators
            if (!m_unTargetable)
            {
                UpdateIndicators();
            }
            else // Disable indicators
            {
                if (m_guiScreenIndicator && m_guiScreenIndicator.IsActive)
                {
                    m_guiScreenIndicator.Show(false);
                }
                if (m_guiOffScreenIndicator && m_guiOffScreenIndicator.IsActive)
                {
                    m_guiOffScreenIndicator.Show(false);
                }
            }
        }
        else if (ConnectedShipList.LocalPlayer && ConnectedShipList.LocalPlayer.PlayerCurrentShip) // indicators follow the local player's ship
        {
            InitPositioningSystem();
        }

        UpdateHealth();
        UpdateDamageTypes();

        if (m_suppliesFX != null && m_suppliesFX.Length > 0)
        {
            UpdateSupplies();
        }

    }

    /// <summary>
    /// The master pushes its local health into the server copy, except after destruction, when
    /// SendHealthString has pinned that copy at 0. Other clients copy the server value into local
    /// health.
    /// </summary>
    protected virtual void UpdateHealth()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (!m_serverCurrentIsDestroyed && m_serverCurrentHealth != m_health)
            {
                m_serverCurrentHealth = m_health;
            }
        }
        else
        {
            if (m_health != m_serverCurrentHealth)
            {
                m_health = m_serverCurrentHealth;
            }
        }

        if (m_guiScreenIndicator)
        {
            // Rounded up, so 12.3 displays as 13 and a living object never shows 0.
            m_guiScreenIndicator.UpdateShield(Mathf.Ceil(m_health), m_maxHealth);
        }
    }

    /// <summary>
    /// The regen factor is 1 + RecoverySpeed × 0.001; for example, RecoverySpeed 200 passes 1.2 to
    /// each instance's Update.
    /// </summary>
    protected void UpdateDamageTypes()
    {
        float regen = 1f;
        if (m_stats != null)
        {
            regen += m_stats.RecoverySpeed * 0.001f;
        }
        
        // Update damage timers
        for (int i = 0; i < m_dTypes.Length; i++)
        {
            if (m_dTypes[i] == null)
            {
                continue;
            }
            m_dTypes[i].Update(regen);
            // Runs after each timer update so a slot whose timer has reached exactly 0 is removed
            // from the display order.
            CheckDTypeEnd(i);
        }

        m_dtypeSendTimer += Time.deltaTime;

        // Rotate the per-second damage slots
        m_dTypeDamageTimer += Time.deltaTime;
        // Subtracting 1 instead of zeroing keeps the leftover time. For example, at 1.03 s the
        // timer becomes 0.03, the counter wraps from 4 to 0, and column 0 is cleared for every
        // type before new damage is written there.
        if (m_dTypeDamageTimer >= 1f)
        {
            m_dTypeDamageTimer -= 1f;
            m_dTypeDamageCounter++;
            if (m_dTypeDamageCounter >= m_dTypeDamages.GetLength(1))
            {
                m_dTypeDamageCounter = 0;
            }

            for (int x = 0; x < m_dTypeDamages.GetLength(0); x++)
            {
                m_dTypeDamages[x, m_dTypeDamageCounter] = 0f;
            }
        }

        // Only the master sends state, as three ';'-joined strings: instance state per non-null
        // slot, every status effect, and the status order. SendDamageTypes splits them by
        // position, so both sides must iterate in the same order.
        if (PhotonNetwork.isMasterClient)
        {
            if (m_refreshDTypes && m_dtypeSendTimer >= 0.5f)
            {
                m_refreshDTypes = false;
                m_dtypeSendTimer = 0;
                
                // Send dtypes
                string DTypes = string.Empty;
                for (int i = 0; i < m_dTypes.Length; i++)
                {
                    if (m_dTypes[i] == null)
                    {
                        continue;
                    }
                    DTypes += m_dTypes[i].ToString() + ";";
                }
                
                // Send states
                string statuses = string.Empty;
                for (int i = 0; i < m_statusEffects.Length; i++)
                {
                    statuses += m_statusEffects[i].ToString() + ";";
                }
                
                // Send status order
                string statusOrder = string.Empty;
                for (int i = 0; i < m_statusEffectOrder.Count; i++)
                {
                    statusOrder += m_statusEffectOrder[i] + ";";
                }
            
                photonView.RPC("SendDamageTypes", PhotonTargets.Others, new object[] { DTypes, statuses, statusOrder });
            }

            // Remove dtype trigger damages
            for (int i = 0; i < m_dTypeTriggerDamages.GetLength(0); i++)
            {
                if (m_dTypeTriggerDamages[i, 1] > 0)
                {
                    m_dTypeTriggerDamages[i, 1] -= Time.deltaTime;
                }
                else if (m_dTypeTriggerDamages[i, 0] != 0)
                {
                    m_dTypeTriggerDamages[i, 0] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Deactivates supply effects whose particles have stopped; SendHealth turns them on again.
    /// </summary>
    protected void UpdateSupplies()
    {
        for (int i = 0; i < m_suppliesFX.Length; i++)
        {
            if (m_suppliesFX[i] != null && !m_suppliesFX[i].IsParticlesPlaying())
            {
                m_suppliesFX[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shrinks the squared ship distance by the object's squared point spread before comparing it
    /// with the render range. For example, 422560 − 64 = 422496, which is within 422500, so the
    /// object counts as in range.
    /// </summary>
    protected virtual void UpdateIndicators()
    {
        // CHECKS
        CheckPlayerCamera();
        var sqrDistanceWithShip = Vector3.SqrMagnitude(m_transform.position - m_currentPlayer.PlayerCurrentShip.transform.position) - MaxSquareDistanceBetweenLockingPoints;

        if (sqrDistanceWithShip <= m_squareRenderDistance) // in range
        {
            UpdateCoordsOnScreen();

            // Falls back to point 0 when no point is selected.
            int mainPointIndex = SelectedLockablePointIndex != -1 ? SelectedLockablePointIndex : 0;

            UpdateGuiIndicator(m_hidden, m_coordsOnScreen[mainPointIndex]);

            if (m_guiOffScreenIndicator && m_playerCamera != null)
            {
                // Gives the off-screen indicator the object's position in camera-local space.
                UpdateOffScreenIndicator(m_hidden, m_playerCamera.transform.InverseTransformPoint(m_transform.position));
            }

            // UpdateLockablePointPos is a hook for other teams' objects and is empty here.
            if (ServerTeam != Global.LocalPlayerSystem.TeamID)
            {
                UpdateLockablePointPos(true);
            }
        }
        else
        {
            if (m_guiScreenIndicator && m_guiScreenIndicator.IsActive)
            {
                m_guiScreenIndicator.Show(false);
            }
            if (m_guiOffScreenIndicator && m_guiOffScreenIndicator.IsActive)
            {
                m_guiOffScreenIndicator.Show(false);
            }

            if (ServerTeam != Global.LocalPlayerSystem.TeamID)
            {
                UpdateLockablePointPos(false);
            }

            // Set only in this branch; in the in-range branch UpdateCoordsOnScreen decides
            // m_outOfRange.
            m_outOfRange = true;
        }
    }

    /// <summary>
    /// Projects each lockable point to the viewport and then to HUD coordinates. It ANDs the
    /// bounds, range and hidden results across points, and selects the visible point closest to the
    /// HUD center. It does nothing until the player, the ship's camera and m_playerCamera all
    /// exist.
    /// </summary>
    protected virtual void UpdateCoordsOnScreen()
    {
        if (m_currentPlayer)
        {
            Ship shipObj = m_currentPlayer.PlayerCurrentShip;

            if (shipObj && shipObj.GetCamera())
            {
                Transform shipTransform = shipObj.transform;

                if (m_playerCamera)
                {
                    Matrix4x4 localToWorldMatrix = m_transform.localToWorldMatrix;
                    Vector3 tempViewPortCoord = Vector3.zero;
                    m_hidden = true;
                    m_outOfRange = true;
                    m_outOfBounds = true;
                    int coordIndex = 0;

                    int indexForLowestDistWithCenter = -1;
                    float tempSquareDist;
                    float lowestDistWithLocalPlayer = Mathf.Infinity;
                    RaycastHit tempHit;

                    for (int i = 0; i < LockablePoints.Length; i++)
                    {
                        tempViewPortCoord = m_playerCamera.WorldToViewportPoint(localToWorldMatrix.MultiplyPoint(LockablePoints[i]));
                        m_coordsOnScreen[i] = AimingArea.ConvertViewPortToHudCameraPos(tempViewPortCoord);
                        coordIndex = i;

                        // Check if is in bound
                        bool isOutOfBounds = Global.HudCamera.Hud.AimingArea.IsOutOfBounds(m_coordsOnScreen[coordIndex]);
                        m_outOfBounds = m_outOfBounds && isOutOfBounds;

                        bool hidden = false;

                        // Check if ship is out of range
                        Vector3 worldSpacePointPosition = localToWorldMatrix.MultiplyPoint(LockablePoints[coordIndex]);

                        // Despite its name, this holds the plain world distance, which is compared
                        // directly with the ship's MaxRadarRange.
                        tempSquareDist = Vector3.Distance(worldSpacePointPosition, shipTransform.position);

                        if (tempSquareDist < lowestDistWithLocalPlayer)
                        {
                            lowestDistWithLocalPlayer = tempSquareDist;
                            m_closestLockablePtIndexToPlayer = i;
                        }

                        bool isOutOfRange = tempSquareDist > ConnectedShipList.LocalPlayer.PlayerCurrentShip.MaxRadarRange;
                        m_outOfRange = m_outOfRange && isOutOfRange;
                        hidden = isOutOfRange;
                        
                        // Check if something is between ship and object
                        if (!hidden && !m_isFocused &&
                            Physics.Linecast(shipTransform.position,
                                             worldSpacePointPosition,
                                             out tempHit,
                                             ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks))
                        {
                            // We want to know if the hit object is the one that we are controlling
                            var hitShip = (CarrierPartTargetableObject)tempHit.collider.RetreiveTargetObjFromCollider();
                            // The linecast runs only for points that are in range and only while
                            // the object is not focused. A hit hides the point when it resolves to
                            // no targetable object or to another object. It also hides the point
                            // when it is this object's own collider, the object is named "Hull",
                            // and the collider is not the locking collider for this point.
                            if (hitShip == null || (hitShip != null && hitShip != this) ||
                                (name == "Hull" && hitShip == this && tempHit.collider != hitShip.GetLockingCollider(coordIndex)))
                            {
                                hidden = true;
                            }
                        }

                        // Only points that are visible, in range and on screen compete. The winner
                        // also supplies m_distanceWithLocalPlayer.
                        if (!hidden && !isOutOfRange && !isOutOfBounds)
                        {
                            if (indexForLowestDistWithCenter == -1 || CloserToCenter(m_coordsOnScreen[i], m_coordsOnScreen[indexForLowestDistWithCenter]))
                            {
                                m_distanceWithLocalPlayer = tempSquareDist;
                                indexForLowestDistWithCenter = i;
                            }
                        }

                        m_hidden = m_hidden && hidden;
                    }

                    // With no visible point, SelectedLockablePointIndex keeps its previous value.
                    // Position and distance then come from the point nearest the ship.
                    if (indexForLowestDistWithCenter != -1)
                    {
                        SelectedLockablePointIndex = indexForLowestDistWithCenter;
                        m_currentPosition = localToWorldMatrix.MultiplyPoint(LockablePoints[indexForLowestDistWithCenter]);
                    }
                    else
                    {
                        m_currentPosition = localToWorldMatrix.MultiplyPoint(LockablePoints[m_closestLockablePtIndexToPlayer]);
                        m_distanceWithLocalPlayer = Vector3.Distance(m_currentPosition, shipTransform.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares squared distances from the HUD origin. Ties return false, so with (3,4) and (0,5),
    /// both at 25, the earlier point stays selected.
    /// </summary>
    private bool CloserToCenter(Vector2 _target1Pos, Vector2 _target2Pos)
    {
        float target1ToCenter = Vector2.SqrMagnitude(Vector2.zero - new Vector2(_target1Pos.x, _target1Pos.y));
        float target2ToCenter = Vector2.SqrMagnitude(Vector2.zero - new Vector2(_target2Pos.x, _target2Pos.y));
        return target1ToCenter < target2ToCenter;
    }

    /// <summary>
    /// The distance text refreshes every 0.1 s while the position updates every frame. Show is
    /// called only when visibility changes, and never while this object is the current ship's
    /// target.
    /// </summary>
    protected virtual void UpdateGuiIndicator(bool _hidden, Vector3 _position)
    {
        if (m_guiScreenIndicator)
        {
            m_guiIndicatorInfoTimer += Time.deltaTime;
            if (m_guiIndicatorInfoTimer >= INDICATOR_INFO_TIME)
            {
                m_guiIndicatorInfoTimer -= INDICATOR_INFO_TIME;
                m_guiScreenIndicator.Distance = (int)m_distanceWithLocalPlayer;
            }
            m_guiScreenIndicator.transform.localPosition = _position;

            bool makeVisible = !m_outOfBounds && !m_outOfRange && !_hidden &&
                               !m_serverCurrentIsDestroyed && Global.HudCamera.Hud.ShowRadar;
            
            if (m_currentPlayer.PlayerCurrentShip.TargetObj != this && makeVisible != m_guiScreenIndicator.IsActive)
            {
                m_guiScreenIndicator.Show(makeVisible);
            }
        }
    }

    /// <summary>
    /// Blip settings are copied every call. Position and visibility change only on frames where the
    /// ship's RefreshRadar is true, so the indicator updates at the radar refresh rate.
    /// </summary>
    protected virtual void UpdateOffScreenIndicator(bool _hidden, Vector3 _position)
    {
        m_guiOffScreenIndicator.BlipFrequency = m_currentPlayer.PlayerCurrentShip.RefreshRadarRate;
        m_guiOffScreenIndicator.FlickerTimer = m_currentPlayer.PlayerCurrentShip.RefreshRadarTimer;

        if (m_outOfBounds)
        {
            if (m_currentPlayer.PlayerCurrentShip.RefreshRadar)
            {
                // Offscreen
                var offScreenCoords = (Vector2)_position;
                if (offScreenCoords.y != Mathf.Infinity)
                {
                    m_guiOffScreenIndicator.transform.localPosition = offScreenCoords;
                }
                // Points the indicator opposite its offset from the HUD center.
                m_guiOffScreenIndicator.transform.up = -offScreenCoords;

                // Clamps the indicator onto the off-screen rectangle's edge along the ray from the
                // center. A y of Infinity means no intersection, and the previous position is
                // kept.
                offScreenCoords = m_offScreenRectangle.IntersectionWithRayFromCenter(offScreenCoords);
                if (offScreenCoords.y != Mathf.Infinity)
                {
                    m_guiOffScreenIndicator.transform.localPosition = offScreenCoords;
                }

                bool show = m_outOfBounds && !m_outOfRange && !_hidden &&
                                !m_serverCurrentIsDestroyed && Global.HudCamera.Hud.ShowRadar;
                if (show != m_guiOffScreenIndicator.IsActive)
                {
                    m_guiOffScreenIndicator.Show(show);
                }
            }
        }
        else if (m_currentPlayer.PlayerCurrentShip.RefreshRadar && m_guiOffScreenIndicator.IsActive)
        {
            m_guiOffScreenIndicator.Show(false);
        }
    }

    protected virtual void UpdateLockablePointPos(bool _inRange)
    {
        // To be implemented in inheriting classes if need positioning management
    }

    protected void OnDrawGizmos()
    {
    }
    #endregion End Updating

    #region Functions

    protected void ChangeUnTargetable(bool _unTargetable)
    {
        m_unTargetable = _unTargetable;
    }

    /// <summary>
    /// Returns the new absorber's id, starting at 0 and rising by one per call. Callers keep the id
    /// to pass to RemoveObjectFromAbsorbStack.
    /// </summary>
    public int AddObjToAbsorbStack(Object _absorbObj, float _absRatio, float _maxAbsDmg, bool _acceptColDmg = false, int[] _dtypesID = null)
    {
        m_absorbStack.Add(new AbsorbStack(m_nextAbsSTackID, _absorbObj, _absRatio, _maxAbsDmg, _acceptColDmg, _dtypesID));
        return m_nextAbsSTackID++;
    }

    public void RemoveObjectFromAbsorbStack(int _id)
    {
        for (int i = 0; i < m_absorbStack.Count; i++)
        {
            if (m_absorbStack[i].ID == _id)
            {
                m_absorbStack.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Untyped damage: the call passes null types and times, so no damage types are added.
    /// </summary>
    public virtual void ReceiveDamage(float _damage, int _dealerPhotonPlayerID, int _dealerTargetID)
    {
        ReceiveDamageAndTypes(_damage, null, null, _dealerPhotonPlayerID, _dealerTargetID);
    }

    /// <summary>
    /// Non-master clients forward the amount to the master by RPC. The master applies it directly,
    /// which also adds a Kinetic damage type.
    /// </summary>
    public void ReceiveCollisionDamage(float _damage)
    {
        if (PhotonNetwork.isNonMasterClientInRoom)
        {
            photonView.RPC("SendCollisionDamage", PhotonTargets.MasterClient, new object[] { _damage });
        }
        else
        {
            SendCollisionDamage(_damage);
        }
    }

    /// <summary>
    /// Absorption, resistance and the multiplier apply only to positive damage; negative damage
    /// heals and is capped at the maximum. For example, with max 100 and health 95, damage −10
    /// gives 105, clamped to 100. Health is not clamped at 0 here; SendHealthString handles that.
    /// </summary>
    public virtual void ReceiveDamageAndTypes(float _damage, DamageTypes[] _types, float[] _time,
                                              int _dealerPhotonPlayerID = -1, int _dealerTargetID = -1)
    {
        if (_damage > 0)
        {
            _damage = UpdateAbsorbStack(_damage, _types, _dealerTargetID);
            _damage = CalculteResistModifier(_damage, _types);
            _damage *= m_damageMultiplier;

            Global.RPCManager.HealthQuickTime();
        }
        

        HealthSuppliesChanged = true;
        
        m_health -= _damage;
        // Both copies change together so local and reported health agree until the next sync.
        m_serverCurrentHealth -= _damage;

        if (m_health > m_maxHealth)
        {
            m_health = m_maxHealth;
        }
        
        if (m_serverCurrentHealth > m_maxHealth)
        {
            m_serverCurrentHealth = m_maxHealth;
        }

        if (_damage > 0)
        {
            SendOnReceiveDamage(_damage);
        }

        // _types and _time are parallel arrays, so _time[i] is the duration for _types[i].
        if (_types != null && _time != null)
        {
            for (int i = 0; i < _types.Length; i++)
            {
                // Type ids below 6 must accumulate past DTypeTriggerThreshold before they apply,
                // and the sum resets to 0 when they do. Other ids apply on every hit.
                if ((int)_types[i] < 6)
                {
                    m_dTypeTriggerDamages[(int)_types[i], 0] += _damage;
                    m_dTypeTriggerDamages[(int)_types[i], 1] = 5f;

                    if (m_dTypeTriggerDamages[(int)_types[i], 0] >= DTypeTriggerThreshold)
                    {
                        m_dTypeTriggerDamages[(int)_types[i], 0] = 0f;
                        AddDamageType((int)_types[i], _time[i], _damage, _dealerPhotonPlayerID, _dealerTargetID);
                    }
                }
                else
                {
                    AddDamageType((int)_types[i], _time[i], _damage, _dealerPhotonPlayerID, _dealerTargetID);
                }
            }
        }

        // Records only positive damage from a known player who is not already the top of the
        // stack. The stack stores the player id, while the list sent later stores the dealer's
        // target id.
        if (_damage > 0 && _dealerPhotonPlayerID != -1 && _dealerPhotonPlayerID != m_lastDealers.Peek())
        {
            m_lastDealers.Push(_dealerPhotonPlayerID);
            if (!m_dealersSinceLastSend.Contains(_dealerTargetID))
            {
                m_dealersSinceLastSend.Add(_dealerTargetID);
            }
        }
    }

    /// <summary>
    /// Both flags are consumed and cleared by the next SendHealthString.
    /// </summary>
    public void Supply(SupplyTypes _type)
    {
        HealthSuppliesChanged = true;
        m_suppliesRefreshed[(int)_type] = true;
        m_suppliesRefreshed[(int)SupplyTypes.Refresh] = true;
    }

    /// <summary>
    /// Master only. It restores both health copies to the given value without changing m_maxHealth,
    /// and broadcasts only if the object was marked destroyed.
    /// </summary>
    public virtual void Revive(float _maxHealth)
    {
        if (PhotonNetwork.isMasterClient)
        {
            m_health = _maxHealth;
            m_serverCurrentHealth = _maxHealth;

            if (m_serverCurrentIsDestroyed)
            {
                m_serverCurrentIsDestroyed = false;

                photonView.RPC("SendIsDestroyed", PhotonTargets.All, m_serverCurrentIsDestroyed);
            }
        }
    }

    /// <summary>
    /// Scans the four slots. The first inactive slot becomes codeForNew. The merge candidate is an
    /// empty slot, or a slot of equal or lower priority with the lowest timer (&amp;&amp; binds
    /// before ||). An active slot of the same type is reused, but the application is dropped when
    /// it would add under 0.5 s, or when the new priority is above 1 and the old timer exceeds 0.1
    /// s. For example, a remaining 2.8 s with a new 3 s is dropped; a remaining 1.0 s is refreshed.
    /// </summary>
    public void AddDamageType(int _id, float _time, float _damage = 0, int _dealerPhotonPlayerID = -1, int _dealerTargetID = -1,
                              bool _triggeredByCombo = false)
    {
        if (DamageTypesEnabled)
        {
            int countOfActiveDtypes = 0;
            int codeForNew = -1;
            int codeFreeForMerge = -1;
            float codeFreeForMerge_Timer = float.MaxValue;
            DType newDtype = DamageTypeManager.GetDamageType(_id);

            for (int i = 0; i < m_dTypes.Length; i++)
            {
                if (m_dTypes[i].Timer > 0)
                {
                    countOfActiveDtypes++;
                }
                else if (codeForNew == -1)
                {
                    codeForNew = i;
                }
                
                if (m_dTypes[i].Type == null || newDtype.Priority >= m_dTypes[i].Type.Priority &&
                    m_dTypes[i].Timer < codeFreeForMerge_Timer)
                {
                    codeFreeForMerge = i;
                    codeFreeForMerge_Timer = m_dTypes[i].Timer;
                }

                if (m_dTypes[i].Type != null && m_dTypes[i].Type.Type == newDtype.Type && m_dTypes[i].Timer > 0)
                {
                    codeForNew = i;
                    if (_time - m_dTypes[i].Timer < 0.5f ||
                        (newDtype.Priority > 1 && m_dTypes[i].Timer > INDICATOR_INFO_TIME))
                    {
                        codeForNew = -1;
                        codeFreeForMerge = -1;
                    }
                    // Setting i past the end exits the scan once a same-type slot is found.
                    i = m_dTypes.Length;
                }
            }

            if (codeForNew == -1 && codeFreeForMerge == -1)
            {
                // When no slot is free, a type with priority 1 or lower can still complete a combo
                // without occupying a slot.
                if (newDtype.Priority <= 1)
                {
                    CheckForCombos(ref newDtype, _dealerPhotonPlayerID, _dealerTargetID);
                }
            }

            if (codeForNew != -1)
            {
                AddDamageTypeAt(codeForNew, ref newDtype, _time, _damage, _triggeredByCombo,
                                    _dealerPhotonPlayerID, _dealerTargetID);
            }
            else if (codeFreeForMerge != -1)
            {
                AddDamageTypeAt(codeFreeForMerge, ref newDtype, _time, _damage, _triggeredByCombo,
                                    _dealerPhotonPlayerID, _dealerTargetID);
            }
        }
    }
    
    /// <summary>
    /// Zeroes every timer and marks the state dirty so the next send reflects the change.
    /// </summary>
    public void RemoveAllDTypes()
    {
        for (int i = 0; i < m_dTypes.Length; i++)
        {
            if (m_dTypes[i] == null)
            {
                continue;
            }
            m_dTypes[i].Timer = 0;
        }

        m_refreshDTypes = true;
    }

    /// <summary>
    /// Returns damage unchanged; subclasses override it to apply resistances.
    /// </summary>
    protected virtual float CalculteResistModifier(float _damage, DamageTypes[] _types)
    {
        return _damage;
    }

    /// <summary>
    /// Splits damage among absorbers in proportion to their ratios; collision damage (dealer id -1)
    /// reaches only absorbers that accept it. For example, ratios 1 and 3 split 40 into shares of
    /// 10 and 30; if they absorb 10 and 20, 10 damage remains. When an absorber reports it is
    /// finished, the pass stops and a new pass starts at that absorber with the reduced damage.
    /// </summary>
    protected virtual float UpdateAbsorbStack(float _damage, DamageTypes[] _types, int _dealerTargetID)
    {
        bool finisehd = false;
        float totalAbsorbCoef = 0;
        float dmgToAbsorb;
        float remainingDmg;

        int i = 0;
        while (i < m_absorbStack.Count)
        {
            finisehd = false;
            totalAbsorbCoef = 0;
            for (int j = i; j < m_absorbStack.Count; j++)
            {
                if (_dealerTargetID != -1 || m_absorbStack[j].AcceptCollisionDamage)
                {
                    totalAbsorbCoef += m_absorbStack[j].AbsorbedDamageRatio;
                }
            }

            dmgToAbsorb = _damage;

            for (int j = i; j < m_absorbStack.Count; j++)
            {
                if (_dealerTargetID != -1 || m_absorbStack[j].AcceptCollisionDamage)
                {
                    remainingDmg = dmgToAbsorb * (m_absorbStack[j].AbsorbedDamageRatio / totalAbsorbCoef);
                    float theoriticalRemainingDmg = remainingDmg;
                    finisehd = m_absorbStack[j].AbsorbDamage(ref remainingDmg, _types);

                    // Subtracts only the amount actually absorbed: the share before the call minus
                    // what the absorber left over.
                    _damage -= theoriticalRemainingDmg - remainingDmg;
                }

                if (finisehd)
                {
                    break;
                }
                else
                {
                    i = j + 1;
                }
            }
        }
        return _damage;
    }

    /// <summary>
    /// The slot's Dealer ends as the dealer target id. Damage goes into the current ring-buffer
    /// second. Status effects are added only for combo-created types. CheckForCombos runs last, and
    /// through AddDamageType it can chain further combos.
    /// </summary>
    protected void AddDamageTypeAt(int _index, ref DType _type, float _time, float _damage,
                                   bool _triggeredByCombo, int _dealerPhotonPlayerID, int _dealerTargetID)
    {
        m_dTypes[_index].Timer = _time;
        if (m_dTypes[_index].Type != _type)
        {
            m_dTypes[_index].Dealer = -1;
        }
        m_dTypes[_index].Type = _type;
        m_dTypes[_index].Refreshed = true;
        m_dTypes[_index].Dealer = _dealerTargetID;

        PlayDTypeFX((int)m_dTypes[_index].Type.Type);

        m_refreshDTypes = true;

        m_dTypeDamages[(int)_type.Type, m_dTypeDamageCounter] += _damage;

        if (_type.StatusEffects != null && _triggeredByCombo)
        {
            for (int i = 0; i < _type.StatusEffects.Length; i++)
            {
                AddStatusEffect(_type.StatusEffects[i], _type.StatusEffectValues[i].x, _type.StatusEffectValues[i].y);
            }
        }

        if (!m_dTypesOrder.Contains((int) _type.Type))
        {
            m_dTypesOrder.Add((int) _type.Type);
        }

        CheckForCombos(ref _type, _dealerPhotonPlayerID, _dealerTargetID);
    }
    
    /// <summary>
    /// For each combo the incoming type can form, counts the required types found in active slots.
    /// A match counts only when its slot's dealer differs from the previous match's dealer
    /// (starting with the incoming dealer) or that running dealer is -1. Among complete combos, the
    /// highest created priority wins and ties keep the first; a created priority of 0 is never
    /// chosen.
    /// </summary>
    protected void CheckForCombos(ref DType _type, int _dealerPhotonPlayerID, int _dealerTargetID)
    {
        var highestComboPriority = 0;
        int checkCount;
        int theComboWithTheHighestPriority = -1;

        for (int i = 0; i < _type.Combos.Length; i++) // for each combo
        {
            var dealerID = _dealerTargetID;
            checkCount = 0;
            for (int j = 0; j < _type.Combos[i].CombinesWith.Length; j++) // for each need to combine
            {
                for (int i2 = 0; i2 < m_dTypes.Length; i2++) // for each current dtyp
                {
                    if (m_dTypes[i2].Timer > 0 && m_dTypes[i2].Type != null)
                    {
                        if (_type.Combos[i].CombinesWith[j] == m_dTypes[i2].Type.Type)
                        {
                            if (m_dTypes[i2].Dealer != dealerID || dealerID == -1)
                            {
                                dealerID = m_dTypes[i2].Dealer;
                                i2 = m_dTypes.Length;
                                checkCount++;
                            }
                        }
                    }
                }
            }

            if (checkCount == _type.Combos[i].CombinesWith.Length)
            {
                var tempComboPriority = DamageTypeManager.GetDamageType((int)_type.Combos[i].ToCreate).Priority;

                if (tempComboPriority > highestComboPriority)
                {
                    theComboWithTheHighestPriority = i;
                    highestComboPriority = tempComboPriority;
                }
            }
        }

        // Ends every slot holding a required type or the incoming type and sums their five-second
        // ring damage. The incoming type's slot matches on every pass of the outer loop, so its
        // damage is added once per required type.
        if (theComboWithTheHighestPriority != -1)
        {
            float totalCountedDamage = 0;

            // Remove specific combo Dtypes
            for (int i = 0; i < _type.Combos[theComboWithTheHighestPriority].CombinesWith.Length; i++)
            {
                for (int j = 0; j < m_dTypes.Length; j++)
                {
                    if (m_dTypes[j].Type != null)
                    {
                        if (_type.Combos[theComboWithTheHighestPriority].CombinesWith[i] == m_dTypes[j].Type.Type ||
                            m_dTypes[j].Type.Type == _type.Type)
                        {
                            m_dTypes[j].Timer = 0;
                            CheckDTypeEnd(j);

                            for (int r = 0; r < m_dTypeDamages.GetLength(1); r++)
                            {
                                totalCountedDamage += m_dTypeDamages[(int)m_dTypes[j].Type.Type, r];
                            }
                        }
                    }
                }
            }

            DType createdDType = DamageTypeManager.GetDamageType((int)_type.Combos[theComboWithTheHighestPriority].ToCreate);
            // Damage is DamageModifier × sum / (5 − RequiredDTypes) / 2, clamped to [0,
            // ComboDamageCap]. For example, modifier 1.5, sum 120 and 2 required types give 120 /
            // 3 × 1.5 / 2 = 30.
            totalCountedDamage = createdDType.DamageModifier * (totalCountedDamage/(5 - createdDType.RequiredDTypes)) / 2.0f;

            totalCountedDamage = Mathf.Clamp(totalCountedDamage, 0, createdDType.ComboDamageCap);

            // Create new damage type
            ReceiveDamage(totalCountedDamage, _dealerPhotonPlayerID, _dealerTargetID);
            // The created type runs for 3 s with the combo flag set, which adds its status
            // effects.
            AddDamageType((int)_type.Combos[theComboWithTheHighestPriority].ToCreate, 3f, totalCountedDamage, _dealerPhotonPlayerID, _dealerTargetID, true);
        }
    }
    
    /// <summary>
    /// Requires the timer to be exactly 0 and the type to still be in the order list, so the end is
    /// reported once.
    /// </summary>
    protected void CheckDTypeEnd(int _id)
    {
        if (m_dTypes[_id].Timer == 0 && m_dTypes[_id].Type != null && m_dTypesOrder.Contains((int)m_dTypes[_id].Type.Type))
        {
            DTypeEnded(m_dTypes[_id].Type.Type);
        }
    }

    /// <summary>
    /// Plays the effect for the given type id when that object exists.
    /// </summary>
    protected void PlayDTypeFX(int _id)
    {
        if (m_comboFX[_id])
        {
            m_comboFX[_id].SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing for CarrierPartTargetableObject instances. The effect joins the display order
    /// only when it has no time left and is not already listed.
    /// </summary>
    public void AddStatusEffect(StatusEffects _effect, float _value, float _time)
    {
        if (!(this is CarrierPartTargetableObject))
        {
            int id = (int) _effect;
            if (m_statusEffects[id].TotalTime == 0 && !m_statusEffectOrder.Contains(id))
            {
                m_statusEffectOrder.Add(id);
            }

            m_refreshDTypes = true;

            m_statusEffects[id].AddStack(_value, _time);
        }
    }

    /// <summary>
    /// Resets all thirteen effects and marks the state for the next send.
    /// </summary>
    public void RemoveAllStatusEffects()
    {
        for (int i = 0; i < m_statusEffects.Length; i++)
        {
            m_statusEffects[i].Reset();
        }
        m_refreshDTypes = true;
    }

    /// <summary>
    /// Clears both the accumulated damage and the countdown for every type.
    /// </summary>
    public void ResetDTypeTriggers()
    {
        for (int i = 0; i < m_dTypeTriggerDamages.GetLength(0); i++)
        {
            m_dTypeTriggerDamages[i, 0] = m_dTypeTriggerDamages[i, 1] = 0f;
        }
    }

    /// <summary>
    /// Drops the effect from the display order and marks the state dirty.
    /// </summary>
    public void StatusEffectEnded(StatusEffects _effect)
    {
        m_statusEffectOrder.Remove((int)_effect);
        m_refreshDTypes = true;
    }

    /// <summary>
    /// Only removes the type from the display order; it does not mark the state dirty.
    /// </summary>
    public void DTypeEnded(DamageTypes _dtype)
    {
        m_dTypesOrder.Remove((int) _dtype);
    }

    public void RefreshStatusEffects()
    {
        m_refreshDTypes = true;
    }

    /// <summary>
    /// Returns -1 when the type is not in the order list.
    /// </summary>
    public int GetDTypeOrderPosition(DamageTypes _dtype)
    {
        return m_dTypesOrder.IndexOf((int) _dtype);
    }

    public int GetStatusOrderPosition(StatusEffects _effect)
    {
        return m_statusEffectOrder.IndexOf((int) _effect);
    }

    /// <summary>
    /// Builds "TargetID,health,shield,ammo,energy|" followed by each dealer and a comma; for
    /// example, "7,42.5,1,0,0|3,". Because it clears the dealers and supply flags, each call
    /// reports only what changed since the previous call.
    /// </summary>
    public string SendHealthString()
    {
        m_healthString = TargetID + "," + m_health + "," + (m_suppliesRefreshed[(int)SupplyTypes.Shield] ? 1 : 0) + "," +
                                (m_suppliesRefreshed[(int)SupplyTypes.Ammo] ? 1 : 0) + "," + (m_suppliesRefreshed[(int)SupplyTypes.Energy] ? 1 : 0) + "|";
        for (int i = 0; i < m_dealersSinceLastSend.Count; i++)
        {
            m_healthString += m_dealersSinceLastSend[i] + ",";
        }
        m_dealersSinceLastSend.Clear();
        for (int i = 0; i < m_suppliesRefreshed.Length; i++)
        {
            m_suppliesRefreshed[i] = false;
        }

        // Pins the reported health at 0, marks the object destroyed once, and tells every peer.
        if (m_serverCurrentHealth <= 0 && !m_serverCurrentIsDestroyed)
        {
            m_serverCurrentHealth = 0;
            m_serverCurrentIsDestroyed = true;
            photonView.RPC("SendIsDestroyed", PhotonTargets.All, m_serverCurrentIsDestroyed);
        }

        m_sendTimer = 0;
        m_lastSentHealth = m_health;
        HealthSuppliesChanged = false;
        return m_healthString;
    }

    /// <summary>
    /// Hides both indicators when they exist.
    /// </summary>
    public void DisableIndicators()
    {
        if (m_guiScreenIndicator)
        {
            m_guiScreenIndicator.Show(false);
        }
        if (m_guiOffScreenIndicator)
        {
            m_guiOffScreenIndicator.Show(false);
        }
    }

    /// <summary>
    /// Besides showing the marker, this sets m_isFocused, which bypasses the occlusion check.
    /// </summary>
    public virtual void SetSpecialIndicator(bool _active)
    {
        m_isFocused = _active;
        if (m_guiScreenIndicator)
        {
            m_guiScreenIndicator.ShowSpecialIndicator(_active);
        }
        if (m_guiOffScreenIndicator)
        {
            m_guiOffScreenIndicator.ShowSpecialIndicator(_active);
        }
    }
    #endregion End Functions

    #region RPC
    /// <summary>
    /// On non-master clients, a drop in health fires the damage listeners with the difference; for
    /// example, 80 to 65 sends 15. Empty dealer strings, such as the one after a trailing comma,
    /// are skipped. The shield, ammo and energy effects must exist, because they are dereferenced
    /// without a null check.
    /// </summary>
    [RPC]
    public virtual void SendHealth(float _health, bool _shield, bool _ammo, bool _energy, string[] _dealers)
    {
        if (m_serverCurrentHealth - _health > 0 && PhotonNetwork.isNonMasterClientInRoom)
        {
            SendOnReceiveDamage(m_serverCurrentHealth - _health);
        }

        m_serverCurrentHealth = _health;

        if (_dealers.Length > 0)
        {
            for (int i = 0; i < _dealers.Length; i++)
            {
                if (_dealers[i] != string.Empty)
                {
                    Global.Map.TargetReceivedDamage(int.Parse(_dealers[i]));
                }
            }
        }

        if (_shield && !m_suppliesFX[(int)SupplyTypes.Shield].IsParticlesPlaying())
        {
            if (!m_suppliesFX[(int)SupplyTypes.Shield].gameObject.activeInHierarchy)
            {
                m_suppliesFX[(int)SupplyTypes.Shield].gameObject.SetActive(true);
            }
            m_suppliesFX[(int)SupplyTypes.Shield].SetActive(true);
        }
        if (_ammo && !m_suppliesFX[(int)SupplyTypes.Ammo].IsParticlesPlaying())
        {
            if (!m_suppliesFX[(int)SupplyTypes.Ammo].gameObject.activeInHierarchy)
            {
                m_suppliesFX[(int)SupplyTypes.Ammo].gameObject.SetActive(true);
            }
            m_suppliesFX[(int)SupplyTypes.Ammo].SetActive(true);
        }
        if (_energy && !m_suppliesFX[(int)SupplyTypes.Energy].IsParticlesPlaying())
        {
            if (!m_suppliesFX[(int)SupplyTypes.Energy].gameObject.activeInHierarchy)
            {
                m_suppliesFX[(int)SupplyTypes.Energy].gameObject.SetActive(true);
            }
            m_suppliesFX[(int)SupplyTypes.Energy].SetActive(true);
        }
    }

    /// <summary>
    /// Decodes the strings built in UpdateDamageTypes by position. A slot is overwritten only when
    /// the remote timer exceeds the local one by more than 0.1 s. For example, local 2.0 and remote
    /// 2.05 keeps the local value, while remote 3.0 parses the slot and replays its effect.
    /// </summary>
    [RPC]
    protected void SendDamageTypes(string _dTypes, string _sEffects, string _sEffectOrder)
    {
        string[] values = _dTypes.Split(';');
        string temp;
        float timeLeft;
        for (int i = 0; i < m_dTypes.Length; i++)
        {
            if (m_dTypes[i] == null)
            {
                continue;
            }
            temp = values[i];
            timeLeft = float.Parse(temp.Split(':')[(int)DTypeInstance.Params.Timer]);

            if (timeLeft - m_dTypes[i].Timer > INDICATOR_INFO_TIME)
            {
                m_dTypes[i].Parse(temp);
                PlayDTypeFX((int)m_dTypes[i].Type.Type);
            }
        }

        #region Status Effects
        // Set states
        string[] s = _sEffects.Split(';');
        string[] p;
        float stats;
        float max;
        for (int i = 0; i < m_statusEffects.Length; i++)
        {
            temp = s[i];

            p = temp.Split(':');
            stats = float.Parse(p[(int) StatusEffect.Params.Value]);
            max = float.Parse(p[(int) StatusEffect.Params.MaxTime]);
            m_statusEffects[i].SetValues(stats, max);
        }

        // The order list is replaced only when a non-empty order arrives; the empty entry after
        // the trailing ';' is skipped.
        if (_sEffectOrder != string.Empty)
        {
            m_statusEffectOrder.Clear();
            s = _sEffectOrder.Split(';');
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != string.Empty)
                {
                    m_statusEffectOrder.Add(int.Parse(s[i]));
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Sent to all peers including the sender, so the master also runs Destroyed through this path.
    /// </summary>
    [RPC]
    protected void SendIsDestroyed(bool _destroyed)
    {
        Debug.Log(name + " IsDestroyed " + _destroyed);
        m_serverCurrentIsDestroyed = _destroyed;
        if (_destroyed)
        {
            Destroyed();
        }
    }

    /// <summary>
    /// Runs on the master. It applies untyped damage and then adds a Kinetic damage type for 3 s.
    /// </summary>
    [RPC]
    protected void SendCollisionDamage(float _damage)
    {
        ReceiveDamage(_damage, -1, -1);
        AddDamageType((int)DamageTypes.Kinetic, 3f, _damage, -1, -1);
    }

    /// <summary>
    /// Clears the effect and removes it from the display order.
    /// </summary>
    [RPC]
    protected void SendClientStatusEffectHasEnded(int _effectID)
    {
        m_statusEffects[_effectID].Reset();
        StatusEffectEnded((StatusEffects)_effectID);
    }

    /// <summary>
    /// Hides both indicators and plays the optional death explosion.
    /// </summary>
    protected virtual void Destroyed()
    {
        if (m_guiScreenIndicator != null)
        {
            m_guiScreenIndicator.Show(false);
        }
        if (m_guiOffScreenIndicator != null)
        {
            m_guiOffScreenIndicator.Show(false);
        }

        if (m_deathExplosion)
        {
            m_deathExplosion.gameObject.SetActive(true);
            m_deathExplosion.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys both indicator objects, so both must have been created.
    /// </summary>
    public void PlayerHasDisconnected()
    {
        Destroy(m_guiScreenIndicator.gameObject);
        Destroy(m_guiOffScreenIndicator.gameObject);
    }

    /// <summary>
    /// Takes the Camera from the current ship's ShipCamera. The ship must exist, since its camera
    /// is read without a null check.
    /// </summary>
    protected void CheckPlayerCamera()
    {
        ShipCamera currentCamera = m_currentPlayer.PlayerCurrentShip.GetCamera();
        if (m_playerCamera != currentCamera)
        {
            m_playerCamera = currentCamera.camera;
        }
    }

    /// <summary>
    /// Looks up a public method named OnReceiveDamage on each listener by reflection and invokes it
    /// with the amount. Listeners without that method are skipped, and those that have it must
    /// accept a single float.
    /// </summary>
    private void SendOnReceiveDamage(float _damage)
    {
        for (int i = 0; i < m_receiveDamageListener.Count; i++)
        {
            MethodInfo onReceiveDropDown = m_receiveDamageListener[i].GetType().GetMethod("OnReceiveDamage");
            if (onReceiveDropDown != null)
                onReceiveDropDown.Invoke(m_receiveDamageListener[i], new object[] { _damage });
        }
    }

    protected List<Object> m_receiveDamageListener = new List<Object>();

    /// <summary>
    /// Ignores a listener that is already registered.
    /// </summary>
    public void AddDamageListener(Object _listener)
    {
        if (!m_receiveDamageListener.Contains(_listener))
        {
            m_receiveDamageListener.Add(_listener);
        }
    }

    public void RemoveDamageListener(Object _listener)
    {
        if (m_receiveDamageListener.Contains(_listener))
        {
            m_receiveDamageListener.Remove(_listener);
        }
    }

    #region Properties

    /// <summary>
    /// Assigning a team is what allows InitPositioningSystem to proceed.
    /// </summary>
    public int ServerTeam
    {
        get { return m_serverTeam; }
        set { m_serverTeam = value; }
    }

    public int ManageTargetTypeID
    {
        get { return TargetID; }
        set { TargetID = value; }
    }

    /// <summary>
    /// The master reads its local health and clients read the reported copy. The setter writes only
    /// local health; on clients, UpdateHealth overwrites it with the reported value on the next
    /// frame.
    /// </summary>
    public float TargetHealth
    {
        get { return (PhotonNetwork.isMasterClient) ? (m_health) : (m_serverCurrentHealth); }
        set
        {
            HealthSuppliesChanged = true;
            m_health = value;
        }
    }

    public float MaxTargetHealth
    {
        get { return m_maxHealth; }
        set { m_maxHealth = value; }
    }

    public bool IsTargetDestroyed
    {
        get { return m_serverCurrentIsDestroyed; }
    }

    public float DamageMultiplier
    {
        get { return m_damageMultiplier; }
        set { m_damageMultiplier = value; }
    }

    public bool OutOfBounds
    {
        get { return m_outOfBounds; }
    }

    public bool Hidden
    {
        get { return m_hidden; }
    }

    /// <summary>
    /// An out-of-range index falls back to point 0 before converting to world space.
    /// </summary>
    public Vector3 GetLockablePointTransformPosition(int _index)
    {
        if (_index < 0 || _index >= LockablePoints.Length)
        {
            _index = 0;
        }
        return m_transform.TransformPoint(LockablePoints[_index]);
    }

    /// <summary>
    /// Falls back to point 0 when no point is selected.
    /// </summary>
    public Vector3 CoordsOnScreen
    {
        get { return (SelectedLockablePointIndex != -1) ? m_coordsOnScreen[SelectedLockablePointIndex] : m_coordsOnScreen[0]; }
    }

    public float MaxSquareDistanceBetweenLockingPoints
    {
        get { return m_maxSquareDistanceBetweenLockingPoints; }
    }

    public float DistanceWithPlayer
    {
        get { return m_distanceWithLocalPlayer; }
    }

    public bool IsFocused
    {
        get { return m_isFocused; }
    }

    public Vector3[] AllCoordsOnScreen
    {
        get { return m_coordsOnScreen; }
    }

    public TargetIndicator ScreenIndicator
    {
        get { return m_guiScreenIndicator; }
    }

    public RadarIndicator GuiOffScreenIndicator
    {
        get { return m_guiOffScreenIndicator; }
        set { m_guiOffScreenIndicator = value; }
    }

    public bool HasBeenInitialized
    {
        get { return m_hasBeenInitialized; }
    }

    public bool Stealth
    {
        get { return m_stealth; }
        set { m_stealth = value; }
    }

    /// <summary>
    /// Writes go through ChangeUnTargetable.
    /// </summary>
    public bool UnTargetable
    {
        get { return m_unTargetable; }
        set { ChangeUnTargetable(value); }
    }

    public bool UnControlable
    {
        get { return m_unControlable; }
        set { m_unControlable = value; }
    }

    /// <summary>
    /// Returns the live array, so changes through it affect this object directly.
    /// </summary>
    public DTypeInstance[] DTypes
    {
        get { return m_dTypes; }
    }

    public StatusEffect[] Statuses
    {
        get { return m_statusEffects;}
    }

    public float VulnerabilityModifier
    {
        get { return m_vulnerabilityMultiplier; }
        set { m_vulnerabilityMultiplier = value; }
    }

    public List<int> DTypeOrder
    {
        get { return m_dTypesOrder; }
    }

    #endregion
    #endregion RPC
}
