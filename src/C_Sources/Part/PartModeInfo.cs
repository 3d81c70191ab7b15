/*
 * Collects the setup of one part mode in Awake from named children. These are the
 * specific-settings holder, weapon effects, resource managers, phases ordered by their index and
 * the area burst. It also initialises each trait. Accessors return null for any child that is
 * absent.
 */
using UnityEngine;

public class PartModeInfo : MonoBehaviour
{
    //----------------
    /* Serialized variables */
    //----------------
    public Trait[]  Traits;
    public Transform   MainFX;
    public Transform   ShotFX;
    public Transform  ExplosionFX;

    //----------------
    /* Local variables */
    //----------------
    private Transform               m_specificPartSettingsHolder;
    private WeaponEffect[]          m_effectsList;
    private RessourceManager[]      m_resourcesList;
    private Phase[]                 m_phasesList;
    private AreaBlast               m_areaBlast;

    private void Awake()
    {
        // Specific settings
        m_specificPartSettingsHolder = transform.Find("SpecificPartSettings");

        // Weapon FX
        Transform weaponEffect = transform.Find("WeaponEffect");
        if (weaponEffect)   m_effectsList = weaponEffect.GetComponents<WeaponEffect>();

        // Ressources
        Transform resManager = transform.Find("ResourceManager");
        if (resManager)     m_resourcesList = resManager.GetComponents<RessourceManager>();

        // Phases
        Transform phases = transform.Find("Phases");
        if (phases)
        {
            // Searches this whole hierarchy, not only the "Phases" child. Each Phase Index must be
            // unique and below the number of phases found; otherwise the array gets gaps or the
            // assignment throws.
            Phase[] allPhases = GetComponentsInChildren<Phase>();
            m_phasesList = new Phase[allPhases.Length];

            // Example: phases with Index 1 and 0 end up in slots 1 and 0, whatever order the
            // search returned them in.
            for (int i = 0; i < allPhases.Length; ++i)
                m_phasesList[allPhases[i].Index] = allPhases[i];
        }

        // AreaBurst
        Transform areaBurst = transform.Find("AreaBurst");
        if (areaBurst)      m_areaBlast = areaBurst.GetComponent<AreaBlast>();

        // Init traits
        for (int i = 0; i < Traits.Length; ++i)
        {
            if (Traits[i])
                Traits[i].InitProperties();
        }
    }

    #region Accessors

    public WeaponEffect[] EffectsList { get { return m_effectsList; } }
    public RessourceManager[] RessourcesList { get { return m_resourcesList; } }
    public Phase[] PhasesList { get { return m_phasesList; } }
    public AreaBlast AreaBurst { get { return m_areaBlast; } }
    public Transform SpecificPartSettingsHolder { get { return m_specificPartSettingsHolder; } }
    #endregion
}
