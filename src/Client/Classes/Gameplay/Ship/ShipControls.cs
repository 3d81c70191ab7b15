/*
 * Turns ControlsInput readings into commands on PlayerShip each frame: maneuvers and boost,
 * rotation input, weapon and ability fire, speed steps and purge. This only happens while a ship
 * is set, the game has focus and the ship's target object is controllable. Rotation uses one of
 * two paths: direct mode scales and shapes axis input through NormalHandlingCurve, while
 * mousestick mode accumulates mouse motion into a virtual stick that persists between frames,
 * drives pitch through YHandlingCurve and moves an on-screen indicator. The Allow flags gate each
 * input group; loading the GamePlay level turns them all back on. InitShipControls rereads control
 * settings on level load and whenever the input manager flags a change.
 */
using UnityEngine;

public class ShipControls : MonoBehaviour
{
    public float KeyboardRotSpeed = 7f;
    public float YawSpeed = 7f;
    public float MouseSens = 5f;
    /// <summary>
    /// The Vector3 converts to (10, 10); x scales roll input and y scales pitch input.
    /// </summary>
    public Vector2 RotSens = Vector3.one*10; // Mouse sensitivity on rotation
    /// <summary>
    /// UpdateFiring uses this as the minimum number of seconds between two wing weapon switches.
    /// </summary>
    public float SwitchWeaponSens = 1f; // Mouse sensitivity on select weapon
    public float MousestickSens = 1f;
    public float MousestickForceX= 1f;
    public float MousestickForceY= 0.5f;
    /// <summary>
    /// Bound on each axis of the virtual stick position.
    /// </summary>
    public float MousestickMax= 10f;
    public Ship PlayerShip;
    public bool ReverseMouseY;
    public bool HybridMode;
    public bool MousestickMode;

    /// <summary>
    /// False blocks main and wing weapon fire; Update turns it back on once the tutorial manager
    /// allows firing.
    /// </summary>
    private bool m_tutoAllowFireWeapon = true; // la gestion de l'activation du tir d'armes a été déportée vers les tutos pour qu'il puisse chipoter à leur aise

    /// <summary>
    /// Set when the default maneuver button is released while a selection window is open; it arms
    /// the default maneuver.
    /// </summary>
    private bool m_defaultManoeuverEnabled;
    /// <summary>
    /// True means no maneuver selection is pending; the first frame the maneuver input is held
    /// clears it and opens the window.
    /// </summary>
    private bool m_manoeuvreExecuted = true;

    private float m_defaultManoeuvreCurrentTime;
    private float m_manoeuversCurrentTime;
    /// <summary>
    /// Speed state asked for by the throttle axis, compared with the ship's state to step speed up
    /// or down.
    /// </summary>
    private Thrusters.SpeedState m_throttle;

    public AnimationCurve YHandlingCurve = new AnimationCurve();
    /// <summary>
    /// Shaped pitch power below this value hides the stick indicator.
    /// </summary>
    public float YDeadZone = 0.07f;
    public AnimationCurve NormalHandlingCurve = new AnimationCurve();
    /// <summary>
    /// Virtual stick position built up from mouse motion; kept until reset.
    /// </summary>
    private Vector2 m_mousestickPosition;
    private Transform m_msIndicator;
    private Transform m_msDeadZoneIndicator;
    private Color m_msIndicatorColor;
    private Color m_msDeadZoneIndicatorColor;

    private float m_activateSwitchWeaponTime;

    public bool AllowYawMov = true;
    public bool AllowPitchMov = true;
    public bool AllowRollMov = true;
    public bool AllowManeuvers = true;
    public bool AllowIncreaseSpeed = true;
    public bool AllowDecreaseSpeed = true;
    public bool AllowBoost = true;
    public bool AllowSpeciesAbility = true;
    public bool AllowAddOnAbility = true;

    /// <summary>
    /// Raw input holds roll in x and pitch in y; final input holds pitch in x, yaw in y and roll in
    /// z.
    /// </summary>
    private Vector3 m_rawRotInput;
    private Vector3 m_smoothRotInput;
    private Vector3 m_finalRotInput;


    public enum ManeuverTypes
    {
        /// <summary>
        /// Only DEFAULT, LEFT, RIGHT, BACK and FORWARD are sent to StartManeuvre here.
        /// </summary>
        DEFAULT, LEFT, RIGHT, BACK, FORWARD, DRIFT, LAST
    }

    public bool Initialized;
    void Awake()
    {
        ConnectedShipList.LoadLevelEventReceivers.Add(transform);
    }

    void Start ()
    {
	}

    void OnLevelWasLoaded(int level)
    {
        m_tutoAllowFireWeapon = true;

        if (Application.loadedLevelName == "GamePlay")
        {
            // In tutorial mode firing stays off until the tutorial manager allows it.
            m_tutoAllowFireWeapon = !Global.TutorialMode;

            SetAbilityAllowed(true, true);
            SetMovementAllowed(true, true, true, true);
            SetSpeedChangeAllowed(true, true, true);

            InitShipControls();
            // The indicator must be found before UpdateMousStickIndicator, which reads it.
            m_msIndicator = GameObject.Find("MSIndicator").transform;
            UpdateMousStickIndicator();
        }
    }

    void InitShipControls()
    {
        HybridMode = ControlsInput.IsMouseMovement;
        // Mousestick mode survives only while mouse movement is on; hybrid mode always follows
        // that setting.
        MousestickMode = ControlsInput.IsMouseMovement ? MousestickMode : false;

        if (MousestickMode)
            ResetMouseStickPosition();

        ReverseMouseY = Global.LocalPlayerSystem.InvertedAxis;

        // Clearing the flag keeps Update from rerunning this every frame.
        ControlsInput.CustomInputsManager.ControlsHaveBeenChanged = false;
    }


    void Update()
    {
        if (PlayerShip != null && NetworkLoadLevel.FocusOnGame)
        {
            if (ControlsInput.CustomInputsManager.ControlsHaveBeenChanged)
                InitShipControls();

            if (!PlayerShip.TargetObj.UnControlable)
            {
                // UpdateSpeed runs after UpdateManoeuvre, so it sees thruster state after any
                // maneuver started this frame.
                UpdateManoeuvre();
                UpdateYawPitchRoll();
                UpdateFiring();
                UpdateSpeed();
                UpdatePurge();
            }

        }

        // la gestion de l'activation du tir d'armes a été déportée vers les tutos pour qu'il puisse chipoter à leur aise
        if (!m_tutoAllowFireWeapon && Global.TutorialManager.AllowFireWeapon) // si la propriété tuto pour activer le tir est passee a TRUE, alors on viennet egalement TURN ON le m_tutoAllowFireWeapon du shipPlayerControl
            m_tutoAllowFireWeapon = true;
    }

    public void RefreshReverseMouseY()
    {
        ReverseMouseY = Global.LocalPlayerSystem.InvertedAxis;
    }

    public void SetMouseStickMode(bool _activated)
    {
        HybridMode = MousestickMode = _activated;
    }

    public void UpdateMousStickIndicator()
    {
        if (ControlsInput.IsMouseMovement)
        {
            // Alpha starts at 0, so the indicator stays hidden until mousestick input gives it an
            // alpha.
            m_msIndicatorColor = new Color(255, 255, 255, 0);
            m_msIndicator.renderer.material.SetColor("_TintColor", m_msIndicatorColor);
            m_msDeadZoneIndicatorColor = new Color(50, 50, 50, 0);

            if (m_msDeadZoneIndicator)
            {
                m_msDeadZoneIndicator.renderer.material.SetColor("_TintColor", m_msDeadZoneIndicatorColor);

                if(!m_msDeadZoneIndicator.gameObject.activeSelf)
                {
                    m_msIndicator.gameObject.SetActive(true);
                    m_msDeadZoneIndicator.gameObject.SetActive(true);
                }
            }
        } else
        {
            m_msIndicator.gameObject.SetActive(false);

            if(m_msDeadZoneIndicator)
            {
                m_msDeadZoneIndicator.gameObject.SetActive(false);
            }
        }
    }

    void UpdateSpeed()
    {
        // Throttle only steers speed when no maneuver is running and the ship is not boosting;
        // throttle position p maps to speed state p + 1.
        if (ControlsInput.SpeedWithThrottle && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST)
        {
            if (PlayerShip.GetSpeedState() != Thrusters.SpeedState.BOOST)
            {
                m_throttle = (Thrusters.SpeedState)(int)(ControlsInput.ThruttlePosition() + 1);
            }
            else
            {
                m_throttle = Thrusters.SpeedState.BOOST;
            }
        }

        PlayerShip.HoldUpSpeed = AllowIncreaseSpeed && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST && (ControlsInput.UpSpeedHold() || ControlsInput.Boost());
        PlayerShip.HoldDownSpeed = AllowDecreaseSpeed && !ControlsInput.SpeedWithThrottle && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST && ControlsInput.DownSpeedHold();
        // In throttle mode speed steps toward the throttle: throttle state 3 and current state 2
        // give UpSpeed true and DownSpeed false; both are off while boost is held.
        PlayerShip.UpSpeed = AllowIncreaseSpeed && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST &&
            (ControlsInput.SpeedWithThrottle ? (int)m_throttle > (int)PlayerShip.GetSpeedState() && !ControlsInput.Boost() : ControlsInput.UpSpeed());
        
        PlayerShip.DownSpeed = AllowDecreaseSpeed && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST &&
            (ControlsInput.SpeedWithThrottle ? (int)m_throttle < (int)PlayerShip.GetSpeedState() && !ControlsInput.Boost() : ControlsInput.DownSpeed());
    }

    void UpdateYawPitchRoll()
    {
        // Vector2.zero also zeroes z on this Vector3.
        m_rawRotInput = Vector2.zero;

        // On récupère les inputs de mouvement de bas niveau
        if (ReverseMouseY)
        {
            m_rawRotInput = new Vector2(
                (ControlsInput.RollLeft() + ControlsInput.RollRight()) * (AllowRollMov ? 1 : 0),
                (ControlsInput.PitchUp() + ControlsInput.PitchDown()) * (AllowPitchMov ? 1 : 0)
            );
        }
        else
        {

            // Without inverted axis, pitch input is negated.
            m_rawRotInput = new Vector2(
                (ControlsInput.RollLeft() + ControlsInput.RollRight()) * (AllowRollMov ? 1 : 0),
                (-ControlsInput.PitchUp() + -ControlsInput.PitchDown()) * (AllowPitchMov ? 1 : 0)
            );
        }

        if (!MousestickMode)
        {
            if (ControlsInput.IsMouseMovement) {
                // Mouse input is scaled, clamped to ±20 and divided by 20 into -1..1: raw pitch
                // 1.5 times sensitivity 10 is 15, giving 0.75.
                float maxAngle = 20;
                m_rawRotInput.y *= RotSens.y;
                m_rawRotInput.x *= RotSens.x;
                m_rawRotInput.y = Mathf.Clamp(m_rawRotInput.y, -maxAngle, maxAngle);
                m_rawRotInput.x = Mathf.Clamp(m_rawRotInput.x, -maxAngle, maxAngle);
                m_rawRotInput.y /= maxAngle;
                m_rawRotInput.x /= maxAngle;
            }

           // The curve works on magnitude and the sign is restored afterward, so it only needs to
           // be defined on 0..1 and response stays symmetric.
           m_finalRotInput.x = NormalHandlingCurve.Evaluate(Mathf.Abs(m_rawRotInput.y));
           if (m_rawRotInput.y < 0) m_finalRotInput.x *= -1f;

           m_finalRotInput.z = NormalHandlingCurve.Evaluate(Mathf.Abs(m_rawRotInput.x));
           if (m_rawRotInput.x < 0) m_finalRotInput.z *= -1f;

            // Hides the indicators in direct mode, calling SetColor only when alpha actually
            // changes.
            if(m_msIndicatorColor.a != 0)
            {
                m_msIndicatorColor.a = 0;
                m_msIndicator.renderer.material.SetColor("_TintColor", m_msIndicatorColor);
            }

            if(m_msDeadZoneIndicator && m_msDeadZoneIndicatorColor.a != 0)
            {
                m_msDeadZoneIndicatorColor.a = 0;
                m_msDeadZoneIndicator.renderer.material.SetColor("_TintColor", m_msDeadZoneIndicatorColor);
            }
        }
        else
        {
            // With RotSens 10, pitch moves the stick 0.225 per input unit and roll moves it 1.
            float sensY = RotSens.y * 0.0225f;
            float sensX = RotSens.x * 0.1f;
            // A step is applied only if the result stays strictly inside ±MousestickMax, otherwise
            // it is dropped whole: 9.8 + 0.5 = 10.3 is refused with a bound of 10.
            if (m_mousestickPosition.x + m_rawRotInput.x * sensX < MousestickMax && m_mousestickPosition.x + m_rawRotInput.x * sensX > -MousestickMax)
            {
                m_mousestickPosition.x += m_rawRotInput.x * sensX;
            }

            if (m_mousestickPosition.y + m_rawRotInput.y * sensY < MousestickMax && m_mousestickPosition.y + m_rawRotInput.y * sensY > -MousestickMax)
            {
                m_mousestickPosition.y += m_rawRotInput.y * sensY;
            }

            Vector2 pos = new Vector2(m_mousestickPosition.x, m_mousestickPosition.y);

            if (!HybridMode) {
                pos.x = pos.x > 0 ? Mathf.Clamp(pos.x, 0, MousestickMax) : Mathf.Clamp(pos.x, -MousestickMax, 0);
            }
            pos.y = pos.y > 0 ? Mathf.Clamp(pos.y, 0, MousestickMax) : Mathf.Clamp(pos.y, -MousestickMax, 0);

            // Points the indicator along the stick direction; in hybrid mode only straight up or
            // down.
            m_msIndicator.parent.right = (HybridMode ? new Vector2(0, pos.y > 0 ? 1 : -1) : m_mousestickPosition);

            // Pitch power is the stick's share of its range: y 5 with bound 10 gives 0.5, shaped
            // by YHandlingCurve and given y's sign.
            float finalPower = (Mathf.Abs(pos.y) / MousestickMax);
            finalPower = YHandlingCurve.Evaluate(finalPower);
            pos.y = pos.y > 0 ? finalPower : -finalPower;
            m_finalRotInput.x = pos.y;

            m_rawRotInput.z = Mathf.Clamp(m_rawRotInput.x, -20f, 20f);
            // Roll is not accumulated: it comes from this frame's mouse x alone, so roll stops
            // when the mouse stops.
            m_finalRotInput.z = NormalHandlingCurve.Evaluate(Mathf.Abs(m_rawRotInput.x * sensX));
            if (m_rawRotInput.x < 0) m_finalRotInput.z *= -1f;

            // indicator size and alpha is only activated if deadzone is out
            float indicatorSize = HybridMode ? new Vector2(0, m_mousestickPosition.y).magnitude : m_mousestickPosition.magnitude;
            // Example: power 0.3 gives alpha 0.15; power 0.04 under a dead zone of 0.07 gives 0.
            float alpha = finalPower * 0.5f;
            alpha = Mathf.Clamp(alpha, 0.05f, 0.25f);
            if (finalPower < YDeadZone)
            {
                alpha = 0;
            }
            m_msIndicatorColor = new Color(m_msIndicatorColor.r, m_msIndicatorColor.g, m_msIndicatorColor.b, alpha);

            // Indicator length is the stick magnitude, capped at the bound and scaled by 0.25,
            // with its sign flipped by the inverted axis setting.
            m_msIndicator.parent.localScale = new Vector3(Mathf.Clamp(indicatorSize, 0f, MousestickMax) * (ReverseMouseY ? 0.25f : -0.25f), m_msIndicator.parent.localScale.y, m_msIndicator.parent.localScale.z);
            m_msDeadZoneIndicatorColor.a = 0;

            m_msIndicator.renderer.material.SetColor("_TintColor", m_msIndicatorColor);

            if(m_msDeadZoneIndicator)
            {
                m_msDeadZoneIndicator.renderer.material.SetColor("_TintColor", m_msDeadZoneIndicatorColor);
            }
        }

        // Yaw comes only from yaw inputs in both modes and is shaped by the same curve.
        float inputYaw = (ControlsInput.YawLeft() + ControlsInput.YawRight()) * (AllowYawMov ? 1 : 0);
        m_finalRotInput.y = NormalHandlingCurve.Evaluate(Mathf.Abs(inputYaw));
        if (inputYaw < 0) m_finalRotInput.y *= -1f;

        // Each axis is kept in -1..1 before it reaches the ship.
        m_finalRotInput.x = Mathf.Clamp(m_finalRotInput.x, -1f, 1f);
        m_finalRotInput.y = Mathf.Clamp(m_finalRotInput.y, -1f, 1f);
        m_finalRotInput.z = Mathf.Clamp(m_finalRotInput.z, -1f, 1f);

        PlayerShip.RotationInput = m_finalRotInput;
    }

    void UpdateManoeuvre()
    {
        // TIMERS
        if (m_defaultManoeuvreCurrentTime > 0f)
            m_defaultManoeuvreCurrentTime -= Time.deltaTime;
        if (m_manoeuversCurrentTime > 0f)
            m_manoeuversCurrentTime -= Time.deltaTime;

        // Boost needs no running maneuver and the ship's BoostEnabled; the ship flag is only
        // written when it changes.
        bool boost = AllowBoost && ControlsInput.Boost() && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST && PlayerShip.BoostEnabled;

        if (PlayerShip.BoostPress != boost)
            PlayerShip.BoostPress = boost;

        if (AllowManeuvers && ControlsInput.ActiveManoeuver() && PlayerShip.ShipThrusters != null && !PlayerShip.ShipThrusters.BoostSequenceInitialized && PlayerShip.ShipThrusters.CurrentManeuverStatus == Thrusters.ManeuverStatus.LAST && !PlayerShip.ShipThrusters.InManeuver)
        {
            // The first frame of a held maneuver input opens a 0.5 second window; later frames
            // inside it start a maneuver in the chosen direction.
            if (m_manoeuvreExecuted)
            {
                m_manoeuversCurrentTime = 0.5f; // time to choose the direction of the maneuver.
                m_manoeuvreExecuted = false;
            }
            else if (m_manoeuversCurrentTime > 0f)
            {
                if (ControlsInput.ActiveManoeuverRight())
                    Manoeuvre(ManeuverTypes.RIGHT);
                if (ControlsInput.ActiveManoeuverLeft())
                    Manoeuvre(ManeuverTypes.LEFT);
                if (ControlsInput.ActiveManoeuverForward())
                    Manoeuvre(ManeuverTypes.FORWARD);
                if (ControlsInput.ActiveManoeuverBack())
                    Manoeuvre(ManeuverTypes.BACK);
            }

            // Arms from tapping and releasing the default button inside the window; with the
            // maneuver input still held, it fires within 0.7 seconds if energy is above 100.
            if (m_defaultManoeuvreCurrentTime > 0f && PlayerShip.ShipThrusters.EnergyAmount > 100f && m_defaultManoeuverEnabled)
                Manoeuvre(ManeuverTypes.DEFAULT);
        }

        // Only counts while a selection window is open.
        if (ControlsInput.ActiveDefaultManoeuver() && !m_manoeuvreExecuted)
        {
            m_defaultManoeuvreCurrentTime = 0.7f; // time to choose the direction of the default maneuver.
            m_defaultManoeuverEnabled = false;
        }

        if (ControlsInput.DefaultManoeuverReleased())
        {
            if (!m_manoeuvreExecuted)
            {
                m_defaultManoeuverEnabled = true;
            }

            // A release with no selection pending ends the running maneuver; every release closes
            // the selection.
            if (m_manoeuvreExecuted)
                PlayerShip.ShipThrusters.EndManoeuvre();

            m_manoeuvreExecuted = true;
        }
    }

    void UpdateFiring()
    {
        if (PlayerShip.PrimaryWeapon)
            PlayerShip.PrimaryWeapon.ShootInput = m_tutoAllowFireWeapon && ControlsInput.FireMainWeapon();
        if (PlayerShip.CurrentWingWeapon)
            PlayerShip.CurrentWingWeapon.ShootInput = m_tutoAllowFireWeapon && ControlsInput.FireWingWeapon();

        // Cooldown: with SwitchWeaponSens 1, at most one switch per second however long the input
        // is held.
        if (Time.time - m_activateSwitchWeaponTime >= SwitchWeaponSens && ControlsInput.SwitchWingWeapons())
        {
            PlayerShip.SwitchWingWeapon();
            m_activateSwitchWeaponTime = Time.time;
        }

        if (PlayerShip.AddOnAbility)
            PlayerShip.AddOnAbility.ShootInput = AllowAddOnAbility && ControlsInput.ActiveAddOnAbility();
        if (PlayerShip.SpeciesAbility)
            PlayerShip.SpeciesAbility.ShootInput = AllowSpeciesAbility && ControlsInput.ActiveSpeciesAbility();

        if (ControlsInput.SpecialLock() && PlayerShip.ShipWCU != null)
            PlayerShip.ShipWCU.UpdateSpecialTarget();
    }

    void UpdatePurge()
    {
        if (ControlsInput.Purge())
            PlayerShip.TryPurge();
    }

    public void Manoeuvre(ManeuverTypes _manoeuvre)
    {
        PlayerShip.ShipThrusters.StartManeuvre(_manoeuvre);
        // Zeroing the timer closes the selection window, so later frames cannot start another
        // directional maneuver from it.
        m_manoeuversCurrentTime = 0;
    }

    public void ResetMouseStickPosition()
    {
        m_mousestickPosition = Vector2.zero;
    }

    public void SetMovementAllowed(bool _yaw, bool _pitch, bool _roll, bool _maneuv)
    {
        // Recentres the virtual stick so stale stick input does not carry over into the new
        // restrictions.
        ResetMouseStickPosition();
        AllowYawMov = _yaw;
        AllowPitchMov = _pitch;
        AllowRollMov = _roll;
        AllowManeuvers = _maneuv;
    }

    public void SetSpeedChangeAllowed(bool _increase, bool _decrease, bool _boost)
    {
        AllowIncreaseSpeed = _increase;
        AllowDecreaseSpeed = _decrease;
        AllowBoost = _boost;
    }

    public void SetAbilityAllowed(bool _species, bool _addon)
    {
        AllowSpeciesAbility = _species;
        AllowAddOnAbility = _addon;
    }


    void OnNetworkLoadedLevel()
    {
        // Control settings are reread only for the GamePlay level.
        if (Application.loadedLevelName == "GamePlay")
        {
            InitShipControls();
        }
    }

    public bool ManeuvreExecuted
    {
        get
        {
            return m_manoeuvreExecuted;
        }
        set
        {
            m_manoeuvreExecuted = true;
        }
    }
}
