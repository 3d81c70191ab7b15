/*
 * Drives a ship's propulsion part in a networked Unity game. It places thruster and boost effect
 * objects on the hull and wings, turns speed stats into a speed table per mode, and each frame
 * steps speed changes, boost charging, an energy pool, timed maneuvers and the thruster light.
 * Input is read only on the local player's ship, while speed-state changes and the boost-charging
 * flag go out as Photon RPCs, so every copy of the ship updates its effects through SendSpeedState
 * and SendActivateBoostCharging. Boosting drains the energy pool per second, each maneuver costs a
 * fixed amount up front, and the pool recharges only while neither is active. Maneuvers pass
 * through MANOEUVERING, DRIFTING or SLOWDOWN and back to LAST, which means idle.
 */
using UnityEngine;

public class Thrusters : ShipPart
{
    // --------------------------------------------------- Enums & Constants

    public enum ManeuverStatus { MANOEUVERING, DRIFTING, SLOWDOWN, LAST};
    /// <summary>
    /// Values double as indices into each Speed row: VERY_SLOW, SLOW and FAST come from SpeedRatio
    /// and BOOST is the extra last slot. LAST is not used as an index here.
    /// </summary>
    public enum SpeedState { VERY_SLOW, SLOW, FAST, BOOST, LAST };
    /// <summary>
    /// Values index ManoeuverEnergyConsumption, ManoeuverDriftDuration and the rows of
    /// m_manoeuverAngularVelocities, so all three tables must keep this order.
    /// </summary>
    public enum ManoeuverID { FORWARD, SIDE, BACK, DEFAULT};

    private const float DEFAULT_TRAIL_SIZE = 0.2f;
    private const float BOOST_TRAIL_SIZE = 1f;
    /// <summary>
    /// Cap on maneuver turn speed, in the same radian units as m_maneuverAngle. With the
    /// acceleration below, the spin climbs from 0 to this cap in 0.5 s.
    /// </summary>
    private const float MANOEUVER_SPIN = 5.0f;
    private const float MANOEUVER_SPIN_ACCELERATION = 10.0f;

    // --------------------------------------------------- Variables

    private ManoeuverID m_currentManoeuverID;
    private ShipControls.ManeuverTypes m_currentManoeuverType;

    private ShipCamera m_ownerCamera;

    /// <summary>
    /// Two speed rows, one per stats mode. Awake sizes each row to SpeedRatio.Length + 1, so the
    /// last slot holds the boost speed.
    /// </summary>
    private int[][] m_speed = new int[2][];
    /// <summary>
    /// Fractions of the mode's base speed for VERY_SLOW, SLOW and FAST. Changing the length after
    /// Awake would not resize m_speed.
    /// </summary>
    public float[] SpeedRatio = new float[] { 0.45f, 0.66f, 1f };

    private ThrusterFX[] m_thrustersFX;

    /// <summary>
    /// While true, UpdateMovement zeroes the rigidbody velocity every frame and boosting cannot
    /// start.
    /// </summary>
    public bool Stopped;
    /// <summary>
    /// Boost charging needs at least 33% of this value: with 400, that is 132 energy.
    /// </summary>
    public float NormalEnergyAmount = 400.0f;
    public float BoostMaxMouseTorqueMultiplier = 0.3f;
    public bool IsOverheating = false;                              //Used by engine part

    protected SpeedState m_speedState;
    /// <summary>
    /// Time that a speed-up or speed-down key has been held. ChangeSpeed resets it, so a held key
    /// steps one speed level per TimeBeforeSwitchingSpeed.
    /// </summary>
    private float m_switchSpeedTimer = 0;

    // Light
    private Light m_thrusterLight;
    private float m_thrusterLightBaseIntensity = 0;

    // Space Snow
    private ParticleSystem m_spaceSnowFast;
    private ParticleSystem m_spaceSnowBoost;
    private ParticleSystem m_spaceSnowSlow;

    // Boost
    private bool m_boostStarted = false;
    /// <summary>
    /// How long the boost button has been held. Charging only starts once this passes 0.5 s.
    /// </summary>
    private float m_boostConfirmTimer = 0.0f;
    /// <summary>
    /// Advanced only while m_serverBoostCharging is set, so charging time counts from when the
    /// charging RPC has come back, not from the key press.
    /// </summary>
    private float m_boostChargeTimer = 0.0f;
    private bool m_boostCharging = false;       //Boost begins to charge when boost button pressed
    private bool m_serverBoostCharging = false; //Viusal Feedbacks on all clients (including local). Dont depend on synchronized values... unnecessary synchro
    /// <summary>
    /// Energy a refused boost or maneuver would have needed. GetMissingEnergyLerp turns it into a
    /// fraction of MaxEnergy for display.
    /// </summary>
    private float m_energyNeeded = 0.0f;

    private float m_energy = 0.0f;

    /// <summary>
    /// Base energy cost per ManoeuverID: FORWARD 100, SIDE 50, BACK 50, DEFAULT 200. Each is scaled
    /// by ManeuverConsumptionModifier.
    /// </summary>
    private int[] ManoeuverEnergyConsumption = new int[] { 100, 50, 50, 200 };

    /// <summary>
    /// Hold time in seconds before a held speed key repeats a speed step.
    /// </summary>
    public float TimeBeforeSwitchingSpeed = 0.5f;
    public float BoostChargeTime = 1.5f;
    public float BoostConsumptionRate = 40.0f;
    public float BoostCameraFOV = 100.0f;
    public float BoostCameraSpeed = 1.0f;
    public float DeboostCameraSpeed = 0.7f;
    private float m_defaultCameraFOV;
    /// <summary>
    /// Progress of the camera field of view from m_defaultCameraFOV (0) to BoostCameraFOV (1).
    /// Mathf.Lerp clamps it, so small overshoots do no harm.
    /// </summary>
    private float m_cameraLerp;

    private System.Collections.Generic.List<BoostFX> m_boostFXList = new System.Collections.Generic.List<BoostFX>();

    //Maneuvre
    public bool EnoughEnergy = true;
    /// <summary>
    /// LAST means no maneuver is running. Energy only recharges in that state.
    /// </summary>
    private ManeuverStatus m_currentManeuverStatus = ManeuverStatus.LAST;
    private float m_currentDriftTime = 0.0f;
    private Vector3 m_maneuverAxis = Vector3.zero;
    private float m_maneuverAngle = 0.0f;
    private float m_maneuverTotalAngle = 0.0f;
    /// <summary>
    /// StartManeuvre resets this to 0, so this starting value is overwritten before any maneuver
    /// uses it.
    /// </summary>
    private float m_manoeuverSpin = 2.5f;
    /// <summary>
    /// Fraction of the maneuver turn done so far. ManoeuverAngularVelocity uses it to blend between
    /// the two velocities of the current ID's row.
    /// </summary>
    private float m_maneuverLerp = 0.0f;
    private bool m_inManeuver = false;
    /// <summary>
    /// Each nonzero count swallows one maneuver: the energy is still spent, the move is skipped and
    /// the count drops by one.
    /// </summary>
    public int DysfunctionCount = 0;

    /// <summary>
    /// Seconds of DRIFTING or SLOWDOWN after a maneuver, per ManoeuverID: FORWARD 3, SIDE 4, BACK
    /// 4, DEFAULT 2.
    /// </summary>
    private float[] ManoeuverDriftDuration = new float[] { 3.0f, 4.0f, 4.0f, 2.0f };
    public float MaxManeuverTime = 4.0f;
    public float MaxSlowDownTime = 2.0f;

    /// <summary>
    /// One row per ManoeuverID, holding a start and an end angular velocity. SIDE goes from (0,6,0)
    /// to (0,-2,0), BACK stays at (-15,0,0), DEFAULT goes from zero to (0,10,0), and FORWARD is
    /// zero.
    /// </summary>
    private Vector3[,] m_manoeuverAngularVelocities = new Vector3[,] {  { new Vector3(0, 0, 0), new Vector3(0, 0, 0) },  
                                                                        { new Vector3(0, 6, 0), new Vector3(0, -2, 0) }, 
                                                                        { new Vector3(-15, 0, 0), new Vector3(-15, 0, 0) }, 
                                                                        { new Vector3(0, 0, 0), new Vector3(0, 10, 0) } };

    // --------------------------------------------------- Methods

    protected void Awake()
    {
        base.Awake();

        // Each row gets one slot per SpeedRatio entry plus one for boost. With three ratios that
        // gives 4 slots, matching SpeedState VERY_SLOW..BOOST.
        for (int i = 0; i < m_speed.Length; ++i)
            m_speed[i] = new int[SpeedRatio.Length + 1];
    }


    protected void Start()
    {
        base.Start();
    }


    public override void InitPart( Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID )
    {
        base.InitPart( _owner, _ownerStats, _mark, _partNature, _playerID );
        PositionPart();
    }


    protected override void LateInit()
    {
        base.LateInit();
        m_ownerCamera = Global.MainCamera;
        // Starts full. MaxEnergy reads the owner stats, which must be set up by now.
        m_energy = MaxEnergy;
        CalculateSpeed();
    }

    public void CalculateSpeed()
    {
        // Fills both mode rows: with a mode base speed of 100 the row becomes 45, 66, 100
        // (truncated to int). The last slot then becomes FAST plus that side's BoostSpeed stat,
        // for example 100 + 50 = 150.
        for( int mode = 0 ; mode < SpeedRatio.Length ; ++mode )
        {
            m_speed[ 0 ][ mode ] = (int)(OwnerStats.GetSpeed( 0 ) * SpeedRatio[ mode ]);
            m_speed[ 1 ][ mode ] = (int)(OwnerStats.GetSpeed( 1 ) * SpeedRatio[ mode ]);
        }

        // Boost speed
        m_speed[0][m_speed[0].Length - 1] = (int)(m_speed[0][m_speed[0].Length - 2] + OwnerStats.YinStats[(int)Stats.StatName.BoostSpeed]);
        m_speed[1][m_speed[1].Length - 1] = (int)(m_speed[1][m_speed[1].Length - 2] + OwnerStats.YanStats[(int)Stats.StatName.BoostSpeed]);
    }


    protected override void PositionPart()
    {
        base.PositionPart();

        // With no visuals prefab the part stays unpositioned, and Update then skips all per-frame
        // work for it.
        if( PartsVisuals )
        {
            Transform newThrusters = Instantiate( PartsVisuals ) as Transform;

            InitThrusters( newThrusters );
            InitSpaceSnow( newThrusters );
            InitBoost( newThrusters );

            // The thrusters, boost effects and light have already been reparented onto the ship,
            // so only what is left of the temporary copy is destroyed.
            DestroyObject( newThrusters.gameObject );

            m_partHasBeenPositioned = true;
        }
    }

    public void ResetThrusterTrails()
    {
        for (int i = 0; i < m_thrustersFX.Length; i++)
        {
            if (m_thrustersFX[i] != null)
            {
                // Flags passed per thruster: whether the local player owns the ship, whether its
                // holder's name contains "Body", and whether the ship is friendly to the local
                // player.
                m_thrustersFX[i].Init( m_ownerShip.TheOwner == PhotonNetwork.player, m_thrustersFX[i].transform.parent.name.Contains("Body"),
                    ConnectedShipList.IsFriendlyWithLocal(m_ownerShip.TargetObj) );
            }
        }
    }

    private void InitThrusters( Transform _thrusters )
    {
         // Thruster1 is the template. It goes onto the first body holder and every other holder
         // gets a clone of it.
         Transform      thruster1 = _thrusters.Find("Thruster1"); //second thruster dupe from first
         Transform      thruster2;
         // For CHORION ships the two boost effect prefabs swap places, so the wing effect goes on
         // the body holders and the body effect on the wing holders.
         Transform      boostFX = _thrusters.Find(m_ownerShip.Specie != Part.SpeciesID.CHORION ? "BoostFX" : "BoostWingFX");
         Transform      boostFX2 = _thrusters.Find(m_ownerShip.Specie != Part.SpeciesID.CHORION ? "BoostWingFX" : "BoostFX");
         Transform      boostFX3;
         Transform      thrusterHolder;
         Transform      newThruster;
         // Collects the thrusters in holder order (body 1, body 2, wing 1 a/b, wing 2 a/b),
         // skipping missing holders. An entry is null if a clone has no ThrusterFX.
         System.Collections.Generic.List<ThrusterFX> tempThruster1 = new System.Collections.Generic.List<ThrusterFX>();
         
        //Set Thruster 1 --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipHull.BodyThruster1;
         if (thrusterHolder)
         {
             thruster1.parent = thrusterHolder;
             thruster1.localPosition = Vector3.zero;
             thruster1.localRotation = Quaternion.identity;

             tempThruster1.Add(thruster1.GetComponentInChildren<ThrusterFX>());
         }
         else
             thruster1.gameObject.SetActive(false);

         //Set Thruster 2 --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipHull.BodyThruster2;
         if (thrusterHolder)
         {
             // Cloned from thruster1 after it has been placed on its holder, then moved to the
             // second body holder.
             thruster2 = Instantiate(thruster1) as Transform;
             thruster2.parent = thrusterHolder;
             thruster2.localPosition = Vector3.zero;
             thruster2.localRotation = Quaternion.identity;

             tempThruster1.Add(thruster2.GetComponentInChildren<ThrusterFX>());
         }

         //Set Thruster 3 ( Wing Holder 1, Thruster 1 ) --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipWings.Wing1ThrusterHolder1;
         if (thrusterHolder)
         {
             newThruster = Instantiate(thruster1) as Transform;
             newThruster.parent = thrusterHolder;
             newThruster.localPosition = Vector3.zero;
             newThruster.localRotation = Quaternion.identity;

             tempThruster1.Add(newThruster.GetComponentInChildren<ThrusterFX>());
         }

         //Set Thruster 4 ( Wing Holder 1, Thruster 2) --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipWings.Wing1ThrusterHolder2;
         if (thrusterHolder)
         {
             newThruster = Instantiate(thruster1) as Transform;
             newThruster.parent = thrusterHolder;
             newThruster.localPosition = Vector3.zero;
             newThruster.localRotation = Quaternion.identity;

             tempThruster1.Add(newThruster.GetComponentInChildren<ThrusterFX>());
         }

         //Set Thruster 5 ( Wing Holder 2, Thruster 1) --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipWings.Wing2ThrusterHolder1;
         if (thrusterHolder)
         {
             newThruster = Instantiate(thruster1) as Transform;
             newThruster.parent = thrusterHolder;
             newThruster.localPosition = Vector3.zero;
             newThruster.localRotation = Quaternion.identity;
             // The second wing's thrusters also get their scale reset to one after reparenting.
             newThruster.localScale = Vector3.one;

             tempThruster1.Add(newThruster.GetComponentInChildren<ThrusterFX>());
         }

         //Set Thruster 6 ( Wing Holder 2, Thruster 2) --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipWings.Wing2ThrusterHolder2;
         if (thrusterHolder)
         {
             newThruster = Instantiate(thruster1) as Transform;
             newThruster.parent = thrusterHolder;
             newThruster.localPosition = Vector3.zero;
             newThruster.localRotation = Quaternion.identity;
             newThruster.localScale = Vector3.one;

             tempThruster1.Add(newThruster.GetComponentInChildren<ThrusterFX>());
         }

         // ----- Boost FX ----- //

         thrusterHolder = m_ownerShip.ShipHull.BodyThruster1;

         //Set Thruster 1 (BodyThrusterHolder1) --------------------------------------------------
         if (thrusterHolder && boostFX)
         {
             // The original boost effect goes to the first holder, and later holders get clones.
             // Reparenting keeps it alive when the visuals copy is destroyed.
             boostFX.parent = thrusterHolder;
             boostFX.ResetLocal();
             boostFX.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

             m_boostFXList.Add(boostFX.GetComponent<BoostFX>());
         }

         //Set Thruster 2 (BodyThrusterHolder2) --------------------------------------------------
         thrusterHolder = m_ownerShip.ShipHull.BodyThruster2;
         if (thrusterHolder && boostFX)
         {
             // Clones the already placed original for the second body holder. Every clone is added
             // to m_boostFXList, which the charge and boost effect calls loop over.
             boostFX3 = Instantiate(boostFX) as Transform;
             boostFX3.parent = thrusterHolder;
             boostFX3.ResetLocal();
             boostFX3.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

             m_boostFXList.Add(boostFX3.GetComponent<BoostFX>());
         }

        //Set Thruster 3 ( Wing Holder 1, Thruster 1 ) --------------------------------------------------
        thrusterHolder = m_ownerShip.ShipWings.Wing1ThrusterHolder1;
        if (thrusterHolder && boostFX2)
        {
            boostFX2.parent = thrusterHolder;
            boostFX2.ResetLocal();
            boostFX2.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

            m_boostFXList.Add(boostFX2.GetComponent<BoostFX>());
        }

        //Set Thruster 4 ( Wing Holder 1, Thruster 2) --------------------------------------------------
        thrusterHolder = m_ownerShip.ShipWings.Wing1ThrusterHolder2;
        if (thrusterHolder && boostFX2)
        {
            boostFX3 = Instantiate(boostFX2) as Transform;
            boostFX3.parent = thrusterHolder;
            boostFX3.ResetLocal();
            boostFX3.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

            m_boostFXList.Add(boostFX3.GetComponent<BoostFX>());
        }

        //Set Thruster 5 ( Wing Holder 2, Thruster 1) --------------------------------------------------
        thrusterHolder = m_ownerShip.ShipWings.Wing2ThrusterHolder1;
        if (thrusterHolder && boostFX2)
        {
            boostFX3 = Instantiate(boostFX2) as Transform;
            boostFX3.parent = thrusterHolder;
            // Wing 2 boost effects are mirrored: a negative unit scale plus a 180° turn around Y,
            // placed 0.2 units behind the holder.
            boostFX3.localScale = -Vector3.one;
            boostFX3.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            boostFX3.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

            m_boostFXList.Add(boostFX3.GetComponent<BoostFX>());
        }

        //Set Thruster 6 ( Wing Holder 2, Thruster 2) --------------------------------------------------
        thrusterHolder = m_ownerShip.ShipWings.Wing2ThrusterHolder2;
        if (thrusterHolder && boostFX2)
        {
            boostFX3 = Instantiate(boostFX2) as Transform;
            boostFX3.parent = thrusterHolder;
            boostFX3.localScale = -Vector3.one;
            boostFX3.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            boostFX3.localPosition = new Vector3(0.0f, 0.0f, -0.2f);

            m_boostFXList.Add(boostFX3.GetComponent<BoostFX>());
        }

         //Set full list
         m_thrustersFX = tempThruster1.ToArray();
    }


    private void InitBoost( Transform _thrusters )
    {
        m_boostCharging = false;
        // Saved once so that the boost and deboost field-of-view lerps have a fixed base value to
        // return to.
        m_defaultCameraFOV = Global.MainCamera.camera.fov;
    }


    private void InitSpaceSnow( Transform _thrusters )
    {
        // Space snow particles and the thruster light are only set up when the ship has a
        // MultiplayerDisable child; otherwise those fields stay unset.
        Transform multiplayerDisable = m_ownerShip.transform.Find( "MultiplayerDisable" );


        if( multiplayerDisable )
        {
            Transform spaceSnowFast = multiplayerDisable.Find( "SpaceSnowFast" );
            Transform spaceSnowSlow = multiplayerDisable.Find( "SpaceSnowSlow" );
            Transform thrusterLight = _thrusters.Find( "ThrusterLight" );

            m_spaceSnowFast = spaceSnowFast.GetComponent<ParticleSystem>();
            m_spaceSnowBoost = multiplayerDisable.Find( "SpaceSnowBoost" ).GetComponent<ParticleSystem>();
            m_spaceSnowSlow = spaceSnowSlow.GetComponent<ParticleSystem>();

            spaceSnowFast.parent = multiplayerDisable;
            spaceSnowSlow.parent = multiplayerDisable;
            // Moving the light out of the visuals copy keeps it alive after PositionPart destroys
            // that copy.
            thrusterLight.parent = multiplayerDisable;

            spaceSnowFast.localPosition = new Vector3( 0, 0, 2 );
            spaceSnowSlow.localPosition = new Vector3( 0, 0, 2 );
            thrusterLight.localPosition = new Vector3(0, 0.05f, -1.2f);

            spaceSnowFast.localRotation = Quaternion.identity;
            spaceSnowSlow.localRotation = Quaternion.identity;
            thrusterLight.localRotation = Quaternion.identity;

            m_thrusterLight = thrusterLight.light;
            m_thrusterLightBaseIntensity = m_thrusterLight.intensity;
        }
    }


    private void Update()
    {
        base.Update();

        // Runs only after PositionPart has placed the visuals and while the ship is not docked.
        // Movement runs before boost, so the boost logic sees this frame's speed state.
        if (m_partHasBeenPositioned && !m_ownerShip.Docked)
        {
            UpdateMovement();
            UpdateBoost();
            UpdateManeuvre();
            UpdateThrusterLight();
        }
    }


    public void UpdateMovement()
    {
        if (m_ownerShip.IsLocalPlayer)
        {
            // The hold timer grows while either hold key is down and resets when both are up.
            if (m_ownerShip.HoldUpSpeed || m_ownerShip.HoldDownSpeed)
            {
                m_switchSpeedTimer += Time.deltaTime;
            }
            else
            {
                m_switchSpeedTimer = 0;
            }

            if (!Stopped)
            {
                // A single press steps up at once, and a held key steps up after
                // TimeBeforeSwitchingSpeed. Stepping up stops at FAST; BOOST is reached only
                // through UpdateBoost.
                if ((m_ownerShip.UpSpeed || (m_ownerShip.HoldUpSpeed && m_switchSpeedTimer >= TimeBeforeSwitchingSpeed)) && m_speedState < SpeedState.FAST)
                {
                    ChangeSpeed(1);
                }
                else if (!m_ownerShip.HoldUpSpeed && (m_ownerShip.DownSpeed || (m_ownerShip.HoldDownSpeed && m_switchSpeedTimer >= TimeBeforeSwitchingSpeed)) && m_speedState > SpeedState.VERY_SLOW)
                {
                    // Slowing down is ignored while the speed-up key is held, so up wins when both
                    // are held. Nothing happens below VERY_SLOW.
                    ChangeSpeed(-1);
                }
            }
        }


        if (!Stopped)
        {
            // Runs for every copy of the ship, so remote ships take their current speed from the
            // networked speed state.
            m_ownerShip.CurrentSpeed = Speed[(int)m_speedState];
        }
        else
        {
            // Velocity is zeroed every frame, so a stopped ship cannot drift from earlier forces.
            m_ownerShip.rigidbody.velocity *= 0.0f;
            m_ownerShip.CurrentSpeed = 0.0f;
        }
    }


    private void UpdateBoost()
    {
        if (m_ownerShip.IsLocalPlayer)
        {
            // Running out of energy during a boost makes this test fail. The else branch then ends
            // the boost the same way as releasing the button.
            if (!m_ownerShip.IsTeleporting && m_ownerShip.BoostPress && !Stopped && m_energy > 0)
            {
                m_boostConfirmTimer += Time.deltaTime;
                if (m_boostConfirmTimer>0.5f && m_energy > 0)
                {
                    // Charging needs FAST speed and 33% of NormalEnergyAmount. At SLOW or
                    // VERY_SLOW with enough energy, holding the button does nothing.
                    if( m_speedState == SpeedState.FAST && m_energy >= NormalEnergyAmount * 0.33f )
                    {
                        m_boostCharging = true;

                        // Fires once per boost: m_boostStarted is set by SetBoosterTrails(true)
                        // and stops repeats. With BoostChargeTime 1.5 the boost begins 1.5 s after
                        // the charging RPC returns.
                        if (m_boostChargeTimer >= BoostChargeTime && !m_boostStarted)
                        {
                            if (m_ownerCamera)
                            {
                                m_ownerCamera.Shaker.FastShake(true);
                            }

                            Global.LocalPlayerSystem.PlayerShipControls.ManeuvreExecuted = true;
                            SetSpeedState(SpeedState.BOOST);
                            ChangeSpaceSnow();
                        }
                    }
                    else if( m_speedState == SpeedState.BOOST )
                    {
                        // Drains RealBoostConsumptionRate per second: at 24 per second, 400 energy
                        // lasts about 16.7 s.
                        m_energy -= RealBoostConsumptionRate * Time.deltaTime;

                        // Lerp Camera FOV
                        if (m_cameraLerp < 1.0f)
                        {
                            // With BoostCameraSpeed 1, the field of view reaches BoostCameraFOV
                            // after 1 s of boosting.
                            m_cameraLerp += BoostCameraSpeed * Time.deltaTime;
                            m_ownerShip.GetCamera().camera.fov = Mathf.Lerp(m_defaultCameraFOV, BoostCameraFOV, m_cameraLerp);
                        }
                    }
                    else if (m_energy < NormalEnergyAmount * 0.33f)
                    {
                        // Reached when the button is held outside FAST/BOOST or below the 33%
                        // threshold while energy remains. The refusal is recorded for the energy
                        // display.
                        EnoughEnergy = false;
                        m_energyNeeded = NormalEnergyAmount * 0.33f;
                    }
                }
            }
            else
            {
                // Runs once per release because the timer is zeroed here. A boost in progress
                // falls back to FAST and charging is cancelled.
                if (m_boostConfirmTimer != 0)
                {
                    m_boostConfirmTimer = 0;

                    if (m_ownerCamera)
                    {
                        m_ownerCamera.Shaker.FastShake(false);
                    }
                    m_boostCharging = false;
                    m_boostChargeTimer = 0.0f;

                    if( m_speedState == SpeedState.BOOST )
                    {
                        SetSpeedState( SpeedState.FAST );
                        ChangeSpaceSnow();
                    }
                }
            }


            // Recharge only while not boosting, no maneuver is running, energy is below max and
            // the engine is not overheating.
            if (m_speedState != SpeedState.BOOST && m_currentManeuverStatus == ManeuverStatus.LAST && m_energy < MaxEnergy)
            {
                if (!IsOverheating)
                {
                    float energyRatio = 1.0f;
                    if (m_speedState == SpeedState.VERY_SLOW)
                        energyRatio = 1.2f;
                    else if (m_speedState == SpeedState.FAST)
                        energyRatio = 0.8f;

                    // Rate is a tenth of EnergyRechargeRate times the speed factor: with a rate of
                    // 100 that is 12/s at VERY_SLOW, 10/s at SLOW and 8/s at FAST.
                    m_energy += EnergyRechargeRate * 0.1f * energyRatio * Time.deltaTime;
                    m_energy = Mathf.Clamp(m_energy, 0.0f, MaxEnergy);
                }
            }


            // Update other clients about charging boost or not
            if( m_serverBoostCharging != m_boostCharging )
                m_ownerShip.photonView.RPC("SendActivateBoostCharging", PhotonTargets.All, m_boostCharging);
        }

        // Camera deboost
        if (m_cameraLerp > 0 && m_speedState != SpeedState.BOOST)
        {
            // Returns the field of view at DeboostCameraSpeed: with 0.7 a full boost view takes
            // about 1.43 s to go back.
            m_cameraLerp -= DeboostCameraSpeed * Time.deltaTime;
            m_ownerShip.GetCamera().camera.fov = Mathf.Lerp(m_defaultCameraFOV, BoostCameraFOV, m_cameraLerp);
        }

        // m_serverBoostCharging is set by the SendActivateBoostCharging RPC. The local ship sends
        // that RPC to all clients each frame while its own flag differs, so this branch drives the
        // same effects on every copy of the ship.
        if (m_serverBoostCharging)
        {
            m_boostChargeTimer += Time.deltaTime;
            SendSpeedState((int)m_speedState);
            if( m_speedState == SpeedState.BOOST )
                SetBoosterTrails( true );
            else
                StartBoostChargeFX();
        }
        else
        {
            StopBoostChargeFX();
            SetBoosterTrails( false );
        }


    }


    private void UpdateManeuvre()
    {
        // Update after value spin is done and is drifting
        if (m_currentManeuverStatus == ManeuverStatus.DRIFTING || m_currentManeuverStatus == ManeuverStatus.SLOWDOWN)
        {
            // Drift and slowdown time run out here. At zero or below the maneuver becomes idle
            // (LAST), which lets energy recharge again.
            if (m_currentDriftTime > 0)
            {
                m_currentDriftTime -= Time.deltaTime;
            }
            else
            {
                m_currentManeuverStatus = ManeuverStatus.LAST;
            }
        }


        // Use drift value
        if (m_currentManeuverStatus == ManeuverStatus.MANOEUVERING)
        {
            // StartManeuvre sets the spin to 0, so it ramps at 10/s² up to 5. A SIDE turn of 80°
            // (about 1.40 rad) covers 1.25 rad in the first 0.5 s and ends about 0.03 s later.
            if (m_manoeuverSpin < MANOEUVER_SPIN)   //To prevent clients being ahead of the server.
            {
                m_manoeuverSpin += MANOEUVER_SPIN_ACCELERATION * Time.deltaTime;
            }
            else if (m_manoeuverSpin > MANOEUVER_SPIN)
                m_manoeuverSpin = MANOEUVER_SPIN;

            // The sign of the target angle sets the turn direction, so the accumulated total has
            // the same sign as m_maneuverAngle.
            float angle = m_manoeuverSpin * Time.deltaTime;
            angle = m_maneuverAngle > 0 ? angle : -angle;
            m_ownerShip.transform.RotateAroundLocal(m_maneuverAxis, angle);

            m_maneuverTotalAngle += angle;
            m_maneuverLerp = UnityEngineExtensions.GetLerpValue(m_maneuverTotalAngle, 0, m_maneuverAngle);
            
            // The turn ends once the accumulated angle passes the target. FORWARD has a target of
            // 0, so it moves to DRIFTING on its first update.
            if (Mathf.Abs(m_maneuverTotalAngle) > Mathf.Abs(m_maneuverAngle))
            {
                m_currentManeuverStatus = ManeuverStatus.DRIFTING;
            }
        }

        // Default maneuvre, slow boost and move forward
        if (m_currentManeuverStatus == ManeuverStatus.SLOWDOWN)
        {
            // Keeps braking each frame during SLOWDOWN: an acceleration against MovingDirection of
            // 1.5 times the SLOW speed, scaled by frame time.
            m_ownerShip.rigidbody.AddForce( -m_ownerShip.MovingDirection * Speed[(int)SpeedState.SLOW] * 1.5f * Time.deltaTime, ForceMode.Acceleration);
        }
    }

    private void UpdateThrusterLight()
    {
        // Target intensity by speed state: half the base at VERY_SLOW, the base at SLOW, double at
        // FAST and triple at BOOST.
        float lightIntensity = m_thrusterLightBaseIntensity;

        if (m_speedState == SpeedState.VERY_SLOW)
        {
            lightIntensity *= 0.5f;
        }
        else if (m_speedState == SpeedState.FAST)
        {
            lightIntensity *= 2.0f;
        }
        else if (m_speedState == SpeedState.BOOST)
        {
            lightIntensity *= 3.0f;
        }


        // Moves toward the target at 2 units per second: a base of 1 going from SLOW to FAST
        // reaches 2 in 0.5 s.
        m_thrusterLight.intensity = Mathf.MoveTowards(m_thrusterLight.intensity, lightIntensity, 2.0f * Time.deltaTime);
    }


    public void ChangeSpeed(int _speedChange)
    {
        int newSpeed = (int)m_speedState + _speedChange;

        // Only VERY_SLOW through FAST are accepted. A step that would leave that range is dropped
        // with no change.
        if (newSpeed >= 0 && newSpeed < (int)SpeedState.BOOST)
        {
            SetSpeedState((SpeedState)newSpeed);
        }

        // Reset even when the step was dropped, so a held key waits a full interval before trying
        // again.
        m_switchSpeedTimer = 0;
    }


    public void ResetSpeedState()
    {
        // Writes the field directly, so no effects, space snow change, broadcast or RPC follow,
        // unlike SetSpeedState.
        m_speedState = SpeedState.VERY_SLOW;

        m_boostConfirmTimer = 0.0f;
        m_boostCharging = false;
        m_boostChargeTimer = 0.0f;
    }


    public void SetSpeedToShipStats()
    {
        // Overwrites only the VERY_SLOW slot of each row, from the Speed stat of each side. The
        // other slots keep their CalculateSpeed values.
        m_speed[0][0] = (int)(OwnerStats.YinStats[(int)Stats.StatName.Speed] * SpeedRatio[0]);
        m_speed[1][0] = (int)(OwnerStats.YanStats[(int)Stats.StatName.Speed] * SpeedRatio[0]);
    }


    public void ResetEnergy()
    {
        m_energy = MaxEnergy;
    }


    public void Overheat( float _energyConsumption )
    {
        // Removes energy only while some is left, then clamps at zero so a large cost never leaves
        // a negative pool.
        if( m_energy > 0.0f )
        {
            m_energy -= _energyConsumption;
        }
        // To be sure energy is 0
        if( m_energy < 0.0f )
            m_energy = 0.0f;
    }


    public void InitPlayerTrails()
    {
        for (int i = 0; i < m_thrustersFX.Length; ++i)
        {
            // Unlike the other trail loops, this one does not skip null entries.
            m_thrustersFX[i].DeactivateTrails();
        }
    }


    public void SetTrailsEmit(bool _active)
    {
        for (int i = 0; i < m_thrustersFX.Length; ++i)
        {
            if (m_thrustersFX[i] != null)
                m_thrustersFX[i].SetTrailsEmit(_active);
        }
    }

    public void SetTrailsTimeZero(bool _setTo0)
    {
        for (int i = 0; i < m_thrustersFX.Length; ++i)
        {
            if (m_thrustersFX[i] != null)
                m_thrustersFX[i].SetTrailsZero(_setTo0);
        }
    }


    public void MultiplyVelocity( float _multiplier )
    {
        m_ownerShip.rigidbody.velocity *= _multiplier;
    }


    public void DockShip()
    {
        m_boostCharging = false;
        m_boostConfirmTimer = m_boostChargeTimer = 0.0f;

        // Assigned through the property, so none of the SendSpeedState effects, broadcast or RPC
        // run for this change.
        SpeedStateAccess = SpeedState.SLOW;
        ResetManeuvre();
    }


    private void ChangeSpaceSnow()
    {
        // Only the owning player's ship with all three particle systems set switches them. Any
        // state other than BOOST selects the fast snow, and the slow system is not touched here.
        if( m_ownerShip.TheOwner == PhotonNetwork.player && m_spaceSnowFast && m_spaceSnowBoost && m_spaceSnowSlow )
        {
            if( m_speedState != SpeedState.BOOST ) //FAST
            {
                if( !m_spaceSnowFast.enableEmission )
                {
                    m_spaceSnowFast.enableEmission = true;
                    m_spaceSnowBoost.enableEmission = false;
                }
            }
            else //BOOST
            {
                if( !m_spaceSnowBoost.enableEmission )
                {
                    m_spaceSnowFast.enableEmission = false;
                    m_spaceSnowBoost.enableEmission = true;
                }
            }
        }
    }

    private void StartBoostChargeFX()
    {
        for (int i = 0; i < m_boostFXList.Count; ++i)
        {
            if (m_boostFXList[i] != null)
                m_boostFXList[i].StartCharge(m_ownerShip.IsLocalPlayer);
        }
    }

    private void StopBoostChargeFX()
    {
        for (int i = 0; i < m_boostFXList.Count; ++i)
        {
            if (m_boostFXList[i] != null)
                m_boostFXList[i].StopCharge(m_ownerShip.IsLocalPlayer);
        }
    }


    private void SetSpeedState( SpeedState _speedState )
    {
        SendSpeedState((int)_speedState);
        // Applies the change locally first. A non-master client also sends it to the master
        // client, while the master only applies it locally.
        if (PhotonNetwork.isNonMasterClientInRoom)
        {
            m_ownerShip.photonView.RPC("SendSpeedState", PhotonTargets.MasterClient, (int)_speedState);
        }
    }


    public void ResetManeuvre()
    {
        // Leaves the maneuver status untouched. With the drift time at 0, a drifting or slowing
        // maneuver goes to LAST on its next update.
        m_currentDriftTime = 0;
        m_maneuverAngle = 0.0f;
        m_maneuverTotalAngle = 0.0f;
        m_maneuverAxis = Vector3.zero;
    }

    public void StartManeuvre(ShipControls.ManeuverTypes _manoeuver)
    {
        // Clears rotation input and restarts the spin ramp from 0 before the chosen maneuver sets
        // its own target.
        m_ownerShip.RotationInput = Vector3.zero;

        m_inManeuver = true;
        m_manoeuverSpin = 0.0f;

        m_currentManoeuverType = _manoeuver;

        // Call manoeuver function
        switch (_manoeuver)
        {
            case ShipControls.ManeuverTypes.DEFAULT:
                // Use default manoeuvre
                m_currentManoeuverID = ManoeuverID.DEFAULT;
                // The cost is checked after scaling: with BoostEfficiency 0.4 the modifier is 0.8,
                // so DEFAULT needs 160 energy. A refused maneuver leaves the status and the energy
                // unchanged.
                if (m_energy >= ManoeuverEnergyConsumption[(int)ManoeuverID.DEFAULT] * ManeuverConsumptionModifier)
                    DefaultManeuver();
                else
                {
                    EnoughEnergy = false;
                    m_energyNeeded = ManoeuverEnergyConsumption[(int)ManoeuverID.DEFAULT] * ManeuverConsumptionModifier;
                }
                break;

            case ShipControls.ManeuverTypes.LEFT:
                // Use side manoeuvre
                m_currentManoeuverID = ManoeuverID.SIDE;
                if (m_energy >= ManoeuverEnergyConsumption[(int)ManoeuverID.SIDE] * ManeuverConsumptionModifier)
                    SideManeuver(true);
                else
                {
                    EnoughEnergy = false;
                    m_energyNeeded = ManoeuverEnergyConsumption[(int)ManoeuverID.SIDE] * ManeuverConsumptionModifier;
                }
                break;

            case ShipControls.ManeuverTypes.RIGHT:
                // Use side manoeuvre
                m_currentManoeuverID = ManoeuverID.SIDE;
                if (m_energy >= ManoeuverEnergyConsumption[(int)ManoeuverID.SIDE] * ManeuverConsumptionModifier)
                    SideManeuver(false);
                else
                {
                    EnoughEnergy = false;
                    m_energyNeeded = ManoeuverEnergyConsumption[(int)ManoeuverID.SIDE] * ManeuverConsumptionModifier;
                }
                break;

            case ShipControls.ManeuverTypes.BACK:
                // Use back manoeuvre
                m_currentManoeuverID = ManoeuverID.BACK;
                if (m_energy >= ManoeuverEnergyConsumption[(int)ManoeuverID.BACK] * ManeuverConsumptionModifier)
                    BackManeuver();
                else
                {
                    EnoughEnergy = false;
                    m_energyNeeded = ManoeuverEnergyConsumption[(int)ManoeuverID.BACK] * ManeuverConsumptionModifier;
                }
                break;

            case ShipControls.ManeuverTypes.FORWARD:
                // Use forward boost manoeuvre
                m_currentManoeuverID = ManoeuverID.FORWARD;
                if (m_energy >= ManoeuverEnergyConsumption[(int)ManoeuverID.FORWARD] * ManeuverConsumptionModifier)
                    ForwardManeuver();
                else
                {
                    EnoughEnergy = false;
                    m_energyNeeded = ManoeuverEnergyConsumption[(int)ManoeuverID.FORWARD] * ManeuverConsumptionModifier;
                }
                break;
        }

        // Marked as executed and the angular velocity damped even when the maneuver was refused
        // for lack of energy.
        m_ownerShip.ShipControls.ManeuvreExecuted = true;

        m_maneuverTotalAngle = 0.0f;

        // DEFAULT_TRAIL_SIZE (0.2) serves here as a factor: the body's current angular velocity
        // drops to a fifth.
        m_ownerShip.rigidbody.angularVelocity *= DEFAULT_TRAIL_SIZE;
    }

    // Maneuver methods
    private void DefaultManeuver()
    {
        // Energy is taken before the dysfunction check, so a swallowed maneuver still costs its
        // full price.
        m_energy -= ManoeuverEnergyConsumption[(int)ManoeuverID.DEFAULT] * ManeuverConsumptionModifier;
        if (DysfunctionCount == 0)
        {
            // Use default manoeuver
            // Stop the current speed and drift for a short duration
            m_currentDriftTime = ManoeuverDriftDuration[(int)ManoeuverID.DEFAULT];
            // One-off braking push against MovingDirection, using a factor of 1.5 when the fixed
            // timestep is exactly 0.02 s and 3 otherwise. UpdateManeuvre keeps braking during
            // SLOWDOWN.
            m_ownerShip.rigidbody.AddForce(-m_ownerShip.MovingDirection * Speed[(int)SpeedState.SLOW] * (Time.fixedDeltaTime == 0.02f ? 1.5f : 3f), ForceMode.Acceleration);
            m_currentManeuverStatus = ManeuverStatus.SLOWDOWN;
        }
        else
            DysfunctionCount--;
    }


    private void SideManeuver(bool _left)
    {
        m_energy -= ManoeuverEnergyConsumption[(int)ManoeuverID.SIDE] * ManeuverConsumptionModifier;
        if (DysfunctionCount == 0)
        {
            m_currentDriftTime = ManoeuverDriftDuration[(int)ManoeuverID.SIDE];
            m_currentManeuverStatus = ManeuverStatus.MANOEUVERING;
            // The axis is copied once from this component's transform. UpdateManeuvre then turns
            // the ship around it by 80°, with negative meaning left.
            m_maneuverAxis = transform.up;

            // Turn left or right, axis is local player up vector and angle is hard coded
            if (_left) { m_maneuverAngle = -80.0f * Mathf.Deg2Rad; }
            else { m_maneuverAngle = 80.0f * Mathf.Deg2Rad; }
        }
        else
            DysfunctionCount--;
    }

    private void BackManeuver()
    {
        m_energy -= ManoeuverEnergyConsumption[(int)ManoeuverID.BACK] * ManeuverConsumptionModifier;
        if (DysfunctionCount == 0)
        {
            // Use back manoeuvre
            m_currentDriftTime = ManoeuverDriftDuration[(int)ManoeuverID.BACK];
            m_currentManeuverStatus = ManeuverStatus.MANOEUVERING;
            m_maneuverAxis = transform.right;

            // Pitch of 170° around the part's right axis. The spin ramp finishes it in about 0.84
            // s, followed by 4 s of drift.
            m_maneuverAngle = -170.0f * Mathf.Deg2Rad;
        }
        else
            DysfunctionCount--;
    }


    private void ForwardManeuver()
    {
        m_energy -= ManoeuverEnergyConsumption[(int)ManoeuverID.FORWARD] * ManeuverConsumptionModifier;
        if (DysfunctionCount == 0)
        {
            // Use forward boost manoeuvre
            m_currentDriftTime = ManoeuverDriftDuration[(int)ManoeuverID.FORWARD];
            m_currentManeuverStatus = ManeuverStatus.MANOEUVERING;
            // No rotation target: the push comes only from the impulse below, and the drift timer
            // runs right after.
            m_maneuverAxis = Vector3.zero;
            m_maneuverAngle = 0.0f;

            // Impulse along MovingDirection: with a SLOW speed of 66 it is 2.31, halved to 1.155
            // when the fixed timestep is exactly 0.02 s.
            m_ownerShip.rigidbody.AddForce(m_ownerShip.MovingDirection * Speed[(int)SpeedState.SLOW] * 0.035f * (Time.fixedDeltaTime == 0.02f ? 0.5f : 1) , ForceMode.Impulse);

        }
        else
            DysfunctionCount--;
    }


    public void EndManoeuvre()
    {
        m_inManeuver = false;
        // Does not change the maneuver status. Zeroing the drift time ends any drift or slowdown
        // on the next update.
        m_currentDriftTime = 0;
    }


    public void SupplyEnergy( float _recoveryAmmount )
    {
        m_energy += _recoveryAmmount;

        // Clamped to MaxEnergy so that pickups cannot overfill the pool.
        if (m_energy > MaxEnergy)
        {
            m_energy = MaxEnergy;
        }
    }


    public void SendActivateBoostCharging( bool _activated )
    {
        // RPC target on every client, the local one included. Setting the flag ends the local
        // resend loop in UpdateBoost and drives the charge effects in its m_serverBoostCharging
        // branch.
        m_serverBoostCharging = _activated;
        m_ownerShip.BroadcastMessage("OnShipBoostCharging", _activated, SendMessageOptions.DontRequireReceiver);

        if (_activated)
            StartBoostChargeFX();
        else
            StopBoostChargeFX();
    }

    public void SendSpeedState(int _speedState)
    {
        // Repeating the current state is a no-op, so nothing is broadcast twice for the same
        // state.
        if ((int)m_speedState != _speedState)
        {
            int oldSpeedState = (int)m_speedState;

            // Leaving BOOST clears the charge state and turns off the charge and booster effects
            // before the new state applies.
            if (m_speedState == SpeedState.BOOST)
            {
                m_boostCharging = false;
                m_boostChargeTimer = 0.0f;
                StopBoostChargeFX();
                SetBoosterTrails(false);
            }

            m_speedState = (SpeedState)_speedState;
            ChangeSpaceSnow();
            for (int i = 0; i < m_thrustersFX.Length; ++i)
            {
                m_thrustersFX[i].SwitchSpeed(m_speedState);
            }
            // Listeners receive the previous state as an int. The new state can be read from
            // SpeedStateAccess.
            m_ownerShip.BroadcastMessage("OnShipChangedSpeed", oldSpeedState, SendMessageOptions.DontRequireReceiver);
        }
    }


    public int NbThrustersFX
    {
        get { return m_thrustersFX.Length; }
    }


    public SpeedState SpeedStateAccess
    {
        get { return m_speedState; }
        // Setting this bypasses SendSpeedState, so no effects, broadcast or RPC follow.
        set { m_speedState = value; }
    }


    public bool BoostSequenceInitialized
    {
        // True from the moment charging starts until the boost ends.
        get { return m_boostCharging || SpeedStateAccess == SpeedState.BOOST; }
    }


    public void SetBoosterTrails(bool _enable)
    {
        // Also serves as the guard that stops UpdateBoost from starting a boost twice.
        m_boostStarted = _enable;

        for (int i = 0; i < m_boostFXList.Count; ++i)
        {
            if (m_boostFXList[i] != null)
            {
                if (_enable)
                    m_boostFXList[i].StartBoost(m_ownerShip.IsLocalPlayer);
                else
                    m_boostFXList[i].StopBoost(m_ownerShip.IsLocalPlayer);
            }
        }
    }

    public float EnergyAmount
    {
        get { return m_energy; }
    }


    public float RealBoostConsumptionRate
    {
        // Reduced by BoostEfficiency: with a rate of 40 and efficiency 0.4 the drain is 40 - 16 =
        // 24 per second.
        get { return BoostConsumptionRate - BoostConsumptionRate * m_ownerStats.BoostEfficiency; }
    }


    public float ManeuverConsumptionModifier
    {
        // Efficiency counts half for maneuvers: 0.4 gives 1 - 0.2 = 0.8 times the base cost.
        get { return (1.0f - m_ownerStats.BoostEfficiency * 0.5f); }
    }


    public float MaxEnergy
    {
        get { return m_ownerStats.Energy; }
    }


    public float EnergyRechargeRate
    {
        get { return m_ownerStats.EnergyRechargeRate; }
    }


    public ManeuverStatus CurrentManeuverStatus
    {
        get { return m_currentManeuverStatus; }
    }


    public float GetBoostLerp()
    {
        // Energy as a 0..1 fraction of the maximum, or 0 when MaxEnergy is zero or less.
        return MaxEnergy > 0 ? m_energy / MaxEnergy : 0.0f;
    }


    public float GetMissingEnergyLerp()
    {
        // For example, 132 needed out of 400 gives 0.33. A maximum of zero gives 1, showing the
        // whole bar as missing.
        return MaxEnergy > 0 ? m_energyNeeded / MaxEnergy : 1.0f;
    }


    public int[] Speed
    {
        // The owner's CurrentMode selects the row, so each SpeedState index gives that mode's
        // speed for that state.
        get { return m_speed[(int)m_ownerStats.CurrentMode]; }
    }


    public bool InManeuver
    {
        get { return m_inManeuver; }
    }


    public Vector3 ManoeuverAngularVelocity
    {
        get
        {
            // Blends the ID's start and end velocities by turn progress: halfway through a SIDE
            // turn gives (0,2,0), and a LEFT turn then flips Y to (0,-2,0).
            Vector3 currentAngularVelocity = Vector3.Lerp(m_manoeuverAngularVelocities[(int)m_currentManoeuverID, 0], m_manoeuverAngularVelocities[(int)m_currentManoeuverID, 1], m_maneuverLerp);
            if (m_currentManoeuverType == ShipControls.ManeuverTypes.LEFT)
            {
                // Invert Y axis if it's left upward
                currentAngularVelocity.y = -currentAngularVelocity.y;
            }

            return currentAngularVelocity;
        }
    }

    public ManoeuverID CurrentManoeuverID
    {
        get { return m_currentManoeuverID; }
    }
}
