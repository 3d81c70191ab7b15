/*
 * Tracks a rectangular aiming zone on the HUD and fades two weapon warning panels in and out.
 * Awake finds the four corner transforms and both warning panels. Start takes the HUD camera,
 * which UpdateAimingZoneSize needs when it scales the corners and converts them to the HUD
 * coordinates stored in m_areaLimits, later read by InAimingArea. ShowWeaponWarning raises a
 * warning for the main or wing weapon, and Update moves each panel through fade-in, hold, fade-out
 * and hide. HUD coordinates span -720..720 horizontally and -405..405 vertically, with z set to -1
 * for points behind the camera.
 */
using UnityEngine;

public class AimingArea : MonoBehaviour
{
    /// <summary>
    /// Indexed by the WeaponWarningTypes value, so the entry order must match the enum, with None
    /// mapping to the empty text.
    /// </summary>
    private string[] m_warningMessages = { string.Empty, "Lock required", "No target in range", "Out of Ammo" };
    /// <summary>
    /// The values also act as priorities: a larger value replaces a smaller one on screen, never
    /// the reverse (see ShowWeaponWarning).
    /// </summary>
    public enum WeaponWarningTypes { None, LockRequired, NoTargetInRange, OutOfAmmo };

    public enum LimitPosName { BottomLeftPoint, BottomRightPoint, TopLeftPoint, TopRightPoint };
    /// <summary>
    /// These three arrays are indexed by LimitPosName values; children of the AimingArea object are
    /// placed by their name, not by their order in the hierarchy.
    /// </summary>
    private Transform[] m_transformObj = new Transform[4];
    private Vector3[] m_defaultTransformPos = new Vector3[4];
    private Vector3[] m_coordsOnScreen = new Vector3[4];
    /// <summary>
    /// Packs the zone edges in HUD coordinates: x is left, y is top, z is bottom and w is right.
    /// </summary>
    private Vector4 m_areaLimits = Vector4.zero;

    private UIPanel m_mainWeaponWaningHolder;
    private UIPanel m_wingWeaponWarningHolder;
    private UILabel m_lblMainWeaponWarning;
    private UILabel m_lblWingWeaponWarning;

    /// <summary>
    /// Each holds a WeaponWarningTypes value as an int and is reset to 0 only once its panel has
    /// fully faded out, so until then only a higher-priority warning can replace the shown one.
    /// </summary>
    private int m_mainWeaponCurrentWarningType = 0;
    private int m_wingWeaponCurrentWarningType = 0;
    public float DisplayWarningTime = 3.0f;
    private float m_mainWeaponShowWarningTimer = 0.0f;
    private float m_wingWeaponShowWarningTimer = 0.0f;
    private bool m_displayMainWeaponWearning = false;
    private bool m_displayWingWeaponWarning = false;
    Camera m_hudCamera = null;

    void Awake()
    {
        InitAimingZone(); 
        InitWarnings();
    }

    void InitAimingZone()
    {
        Transform[] allLimitTransform = transform.Find("AimingArea").GetComponentsInChildren<Transform>();

        int nameID = 0;
        // Starts at 1 because GetComponentsInChildren also returns the AimingArea transform
        // itself, first. Each remaining child must be named exactly after a LimitPosName member,
        // or Enum.Parse throws.
        for (int i = 1; i < allLimitTransform.Length; i++)
        {
            nameID = (int)System.Enum.Parse(typeof(LimitPosName), allLimitTransform[i].name);
            m_transformObj[nameID] = allLimitTransform[i];
            m_defaultTransformPos[nameID] = allLimitTransform[i].transform.localPosition;
        }
    }

    void InitWarnings()
    {
        m_mainWeaponWaningHolder = GameObject.Find("WeaponWarnings").transform.Find("MainWeapon").GetComponent<UIPanel>();
        m_lblMainWeaponWarning = m_mainWeaponWaningHolder.transform.Find("Message").GetComponent<UILabel>();
        // Panels start invisible; Update deactivates them while their alpha stays at 0.
        m_mainWeaponWaningHolder.alpha = 0.0f;

        m_wingWeaponWarningHolder = GameObject.Find("WeaponWarnings").transform.Find("WingWeapon").GetComponent<UIPanel>();
        m_lblWingWeaponWarning = m_wingWeaponWarningHolder.transform.Find("Message").GetComponent<UILabel>();
        m_wingWeaponWarningHolder.alpha = 0.0f;
    }

    void Start()
    {
        m_hudCamera = Global.HudCamera.camera;
    }

    void Update()
    {
        UpdateMainWeaponWarning();
        UpdateWingWeaponWarning();  
    }

    void UpdateMainWeaponWarning()
    {
        if (m_displayMainWeaponWearning)
        {
            // At 1/0.5 per second a fade takes half a second. The hold timer only counts down once
            // alpha is full, so a warning lasts about 0.5 + DisplayWarningTime + 0.5 seconds,
            // which is 4 seconds with the default of 3.
            if (m_mainWeaponWaningHolder.alpha < 1.0f)
            {
                m_mainWeaponWaningHolder.alpha += (Time.deltaTime / 0.5f);
                if (m_mainWeaponWaningHolder.alpha > 1.0f)
                    m_mainWeaponWaningHolder.alpha = 1.0f;
            }
            else
            {
                m_mainWeaponShowWarningTimer -= Time.deltaTime;
                if (m_mainWeaponShowWarningTimer <= 0.0f)
                    m_displayMainWeaponWearning = false;

            }
        }
        else if (m_mainWeaponWaningHolder.alpha > 0.0f)
        {
            m_mainWeaponWaningHolder.alpha -= (Time.deltaTime / 0.5f);
        }
        else
        {
            // Fully faded: clearing the type lets any warning show next time.
            m_mainWeaponCurrentWarningType = 0;
            m_mainWeaponWaningHolder.alpha = 0.0f;
            m_mainWeaponWaningHolder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same cycle as UpdateMainWeaponWarning, applied to the wing weapon panel.
    /// </summary>
    void UpdateWingWeaponWarning()
    {
        if (m_displayWingWeaponWarning)
        {
            if (m_wingWeaponWarningHolder.alpha < 1.0f)
            {
                m_wingWeaponWarningHolder.alpha += (Time.deltaTime / 0.5f);
                if (m_wingWeaponWarningHolder.alpha > 1.0f)
                    m_wingWeaponWarningHolder.alpha = 1.0f;
            }
            else
            {
                m_wingWeaponShowWarningTimer -= Time.deltaTime;
                if (m_wingWeaponShowWarningTimer <= 0.0f)
                    m_displayWingWeaponWarning = false;
                
            }
        }
        else if (m_wingWeaponWarningHolder.alpha > 0.0f)
        {
            m_wingWeaponWarningHolder.alpha -= (Time.deltaTime / 0.5f);
        }
        else
        {
            m_wingWeaponCurrentWarningType = 0;
            m_wingWeaponWarningHolder.alpha = 0.0f;
            m_wingWeaponWarningHolder.gameObject.SetActive(false);
        }
    }

  public  void UpdateAimingZoneSize(float _ratio)
    {
        Vector3 limitPos = Vector3.zero;
        // Get Aiming Zone Positions (bottom-left, bottom-right, top-left, top-right)
        for (int i = 0; i < m_transformObj.Length; i++)
        {
            // Each corner's default local position is scaled about the parent origin and flattened
            // to z 0, so ratio 0.5 turns (400, 200, 5) into (200, 100, 0). The HUD coordinate is
            // then read back through the camera, so Start must have run first.
            limitPos = m_defaultTransformPos[i] * _ratio;
            limitPos.z = 0;
            m_transformObj[i].localPosition = limitPos;
            m_coordsOnScreen[i] = CalculateCoordOnScreens(m_transformObj[i]);
        }

        //Get Aiming Zone Limits on Screen
        m_areaLimits.x = m_coordsOnScreen[(int)LimitPosName.BottomLeftPoint].x; // bottom left point => x (left limit)
        m_areaLimits.z = m_coordsOnScreen[(int)LimitPosName.BottomLeftPoint].y; // bottom left point => y (bottom limit)
        m_areaLimits.y = m_coordsOnScreen[(int)LimitPosName.TopRightPoint].y; // top right point => y (top limit)
        m_areaLimits.w = m_coordsOnScreen[(int)LimitPosName.TopRightPoint].x; // top right point => x (right imit)
    }

    Vector3 CalculateCoordOnScreens(Transform _trans)
    {
        Vector3 resultPos = Vector3.zero;
        // WorldToViewportPoint gives 0..1 across the view in x and y, and a z that is negative
        // behind the camera; the conversion keeps only the sign of z.
        resultPos = m_hudCamera.WorldToViewportPoint(_trans.transform.position);
        return ConvertViewPortToHudCameraPos(resultPos);
    }

    void OnDisable()
    {
        // The current warning types are left as they are; after re-enabling, the first Update sees
        // alpha 0 with no display flag, so it resets them and hides the panels.
        m_displayMainWeaponWearning = false;
        m_displayWingWeaponWarning = false;

        if (m_mainWeaponWaningHolder != null)
            m_mainWeaponWaningHolder.alpha = 0.0f;

        if(m_wingWeaponWarningHolder != null)
            m_wingWeaponWarningHolder.alpha = 0.0f;
    }

    public void ShowWeaponWarning(int _weaponID, WeaponWarningTypes _warningType)
    {
        // Any weapon ID below 1 drives the main weapon panel; all other IDs share the wing panel.
        if (_weaponID < 1)
        {
            // Only a strictly higher type restarts the timer and text, so repeating the shown
            // warning does not extend it. For example, while LockRequired (1) shows, OutOfAmmo (3)
            // replaces it, but another LockRequired is ignored.
            if (m_mainWeaponCurrentWarningType < (int)_warningType)
            {
                m_mainWeaponCurrentWarningType = (int)_warningType;
                m_mainWeaponShowWarningTimer = DisplayWarningTime;
                m_displayMainWeaponWearning = true;
                
                // An inactive panel has finished fading out, so it reappears at full alpha at
                // once. A panel still fading out keeps its alpha, and Update fades it back in.
                if (!m_mainWeaponWaningHolder.gameObject.activeInHierarchy)
                    m_mainWeaponWaningHolder.alpha = 1.0f;

                m_mainWeaponWaningHolder.gameObject.SetActive(true);
                m_lblMainWeaponWarning.text = m_warningMessages[m_mainWeaponCurrentWarningType];
            }
        }
        else
        {
            if (m_wingWeaponCurrentWarningType < (int)_warningType)
            {
                m_wingWeaponCurrentWarningType = (int)_warningType;
                m_wingWeaponShowWarningTimer = DisplayWarningTime;
                m_displayWingWeaponWarning = true;

                if (!m_wingWeaponWarningHolder.gameObject.activeInHierarchy)
                    m_wingWeaponWarningHolder.alpha = 1.0f;

                m_wingWeaponWarningHolder.gameObject.SetActive(true);
                m_lblWingWeaponWarning.text = m_warningMessages[m_wingWeaponCurrentWarningType];
            }
        }
    }

    /// <summary>
    /// Bounds are inclusive and depend on UpdateAimingZoneSize having filled m_areaLimits; before
    /// that every limit is 0, so only (0, 0, z &gt;= 0) passes. Points behind the camera, which get
    /// z -1 from the conversion, are rejected.
    /// </summary>
    public bool InAimingArea(Vector3 _pos)
    {
        return (_pos.x >= m_areaLimits.x &&
            _pos.x <= m_areaLimits.w &&
            _pos.y <= m_areaLimits.y &&
            _pos.y >= m_areaLimits.z &&
            _pos.z >= 0.0f);
    }

    /// <summary>
    /// Maps viewport 0..1 onto a 1440 by 810 space centred on 0. For example, (0.75, 0.25, 5) gives
    /// (360, -202.5, 0), and any negative z gives z -1.
    /// </summary>
    public static Vector3 ConvertViewPortToHudCameraPos(Vector3 _viewPortPos)
    {
        Vector3 _hudCamPos = Vector3.zero;
        _hudCamPos.x = (_viewPortPos.x - 0.5f) * 2 * 720;
        _hudCamPos.y = (_viewPortPos.y - 0.5f) * 2 * 405;
        _hudCamPos.z = (_viewPortPos.z < 0.0f) ? -1 : 0;
        return _hudCamPos;
    }

    public bool IsOutOfBounds(Vector3 _coordsOnScreen)
    {
        // True for points behind the camera or strictly outside the full HUD extents; points
        // exactly on an edge count as inside.
        return _coordsOnScreen.z < 0.0f || _coordsOnScreen.x < -720.0f || _coordsOnScreen.x > 720.0f || _coordsOnScreen.y > 405.0f || _coordsOnScreen.y < -405.0f;
    }
}
