/*
 * Drives a HUD widget for one of the local player's ship abilities, picked by AbilityID. Awake
 * caches the child widgets and Start blanks them. Update keeps calling UpdateAbility every frame
 * until the ship reports the ability initialized. After that it rebinds whenever the ship's mount
 * object changes, and each frame maps the cooldown manager's state onto the slider, the fading
 * icons and the key letter colour. m_referencedManager is assigned only when a non-null ability is
 * bound, and Update reads it only after checking m_targetAbility.
 */
using UnityEngine;

public class AbilityDisplay : MonoBehaviour
{
    public enum AbilityType
    {
        Special,
        Species
    }
    public AbilityType AbilityID = AbilityType.Species;
    /// <summary>
    /// Taken from the ready label's colour in Awake; the key letter uses it while the ability is
    /// ready.
    /// </summary>
    Color ACTIVE_COLOR;

    ShipMount m_targetAbility = null;
    CoolDownManager m_referencedManager;
    UISlider m_cooldownProgress;
    UISprite m_activeIcon, m_inUseIcon, m_inactiveIcon;
    float m_activeLightAlphaTimer;
    float m_inUseAlphaTimer;
    UILabel m_readyText;
    float m_readyTextAlphaTimer;
    UILabel m_keyPressLetter;
    int m_lastActivatedModeID;
    private bool m_displayInitialized = false;

	private void Awake()
	{
        // These child paths must exist in the prefab hierarchy, since each Find result is used
        // without a null check.
        m_cooldownProgress = transform.Find("Cooldown").GetComponent<UISlider>();
        m_keyPressLetter = transform.Find("lblKey").GetComponent<UILabel>();

        m_activeIcon = transform.Find("Cooldown/Active").GetComponent<UISprite>();
        m_inUseIcon = transform.Find("Cooldown/Use").GetComponent<UISprite>();
        m_inactiveIcon = transform.Find("Cooldown/Inactive").GetComponent<UISprite>();

        m_readyText = transform.Find("lblReady").GetComponent<UILabel>();

        ACTIVE_COLOR = m_readyText.color;
	}

	private void Start () 
    {
        // An empty sprite name marks "no in-use icon", and Update checks for it before fading that
        // icon.
        m_inUseIcon.spriteName = string.Empty;
        m_inUseIcon.alpha = 0.0f;
        m_readyText.alpha = 0.0f;
        m_activeIcon.alpha = 0.0f;
        m_cooldownProgress.sliderValue = 1.0f;
	}

	private void Update () 
    {
        if (m_displayInitialized)
        {
            if (ConnectedShipList.LocalPlayer == null || ConnectedShipList.LocalPlayer.PlayerCurrentShip == null)
                return;

            if (AbilityID == AbilityType.Special)
            {
                // This is a reference comparison, so any different mount object on the ship,
                // including null, triggers a rebind.
                if (m_targetAbility != ConnectedShipList.LocalPlayer.PlayerCurrentShip.AddOnAbility)
                {
                    UpdateAbility();
                }
            }
            else
            {
                if (m_targetAbility != ConnectedShipList.LocalPlayer.PlayerCurrentShip.SpeciesAbility)
                {
                    UpdateAbility();
                }
            }

            if (m_targetAbility != null)
            {
                bool isReady = m_referencedManager.CurrentState == CoolDownManager.CooldownState.Ready;
                bool inUse = m_referencedManager.CurrentState == CoolDownManager.CooldownState.InUse;

                // This is the fraction of the cooldown timer, with a zero maximum treated as 0 so
                // there is no division by zero. For example, timer 3 with max 12 gives 0.25; the
                // slider shows 0.25, or 0.75 while in use, so it runs the opposite way in that
                // state.
                float toPercentage = m_referencedManager.CurrentMaxTimer != 0.0f ? m_referencedManager.CurrentTimer / m_referencedManager.CurrentMaxTimer : 0.0f;

                // Cooldown Circle
                if ((!inUse && m_cooldownProgress.sliderValue != toPercentage) || (inUse && m_cooldownProgress.sliderValue != (1.0f - toPercentage)))
                {
                    if (!inUse)
                        m_cooldownProgress.sliderValue = (toPercentage);
                    else
                        m_cooldownProgress.sliderValue = (1.0f - toPercentage);
                }

                // Active Icon
                if (m_activeIcon)
                {
                    bool showIcon = isReady || m_referencedManager.CurrentState == CoolDownManager.CooldownState.Activation;

                    if ((m_activeLightAlphaTimer < 1.0f && showIcon) || (m_activeLightAlphaTimer > 0.0f && !showIcon))
                    {
                        // Fades over 0.5 seconds. At 60 fps each frame adds about 0.033, so full
                        // alpha is reached after about 30 frames.
                        m_activeLightAlphaTimer += (showIcon ? (Time.deltaTime / 0.5f) : -(Time.deltaTime / 0.5f));
                        m_activeLightAlphaTimer = Mathf.Clamp(m_activeLightAlphaTimer, 0.0f, 1.0f);
                    }
                    m_activeIcon.alpha = Mathf.Lerp(0.0f, 1.0f, m_activeLightAlphaTimer);

                    // The sprite is swapped only while the icon is fully faded out, so a mode
                    // change never shows mid-fade.
                    if (m_activeIcon.alpha == 0.0f &&
                        m_lastActivatedModeID != (int)m_targetAbility.LastMode)
                    {
                        m_lastActivatedModeID = (int)m_targetAbility.LastMode;

                        // Yan mode uses its own texture when one is assigned and otherwise falls
                        // back to the default active texture.
                        m_activeIcon.spriteName = m_lastActivatedModeID == (int)Stats.PartMode.Yan &&
                                                    m_targetAbility.AbilityActiveYanTex != null ?
                                                        m_targetAbility.AbilityActiveYanTex.name :
                                                            m_targetAbility.AbilityActiveTex.name;
                    }
                }

                // In Use Icon
                if (m_inUseIcon.spriteName != string.Empty)
                {
                    // This fade runs only for abilities that supplied an activating texture.
                    m_inUseAlphaTimer += (inUse ? (Time.deltaTime / 0.5f) : -(Time.deltaTime / 0.5f));
                    m_inUseAlphaTimer = Mathf.Clamp(m_inUseAlphaTimer, 0.0f, 1.0f);
                    m_inUseIcon.alpha = m_inUseAlphaTimer;
                }

                // Activation Letter
                m_keyPressLetter.color = (isReady) ? ACTIVE_COLOR : Color.gray;
                }
        }
        else
        {
            // Not bound yet, so retry every frame until the ship reports the ability initialized.
            UpdateAbility();
        }
	}

    private void UpdateAbility()
    {
        if (ConnectedShipList.LocalPlayer != null)
        {
            Ship ship = ConnectedShipList.LocalPlayer.PlayerCurrentShip;

            if (ship != null)
            {
                // Try to initialize the ability if it needs to be
                if (ship.AbilityInitialized((int)AbilityID))
                {
                    m_targetAbility = (AbilityID == AbilityType.Special) ? ship.AddOnAbility : ship.SpeciesAbility;
                    m_displayInitialized = true;
                }

                // If the ship reports the ability uninitialized, this still runs with whatever
                // ability was bound before.
                if (m_targetAbility != null)
                {
                    m_lastActivatedModeID = (int)m_targetAbility.LastMode;
                
                    m_activeIcon.spriteName = (m_lastActivatedModeID == (int)Stats.PartMode.Yan &&
                                                m_targetAbility.AbilityActiveYanTex != null) ?
                                                    m_targetAbility.AbilityActiveYanTex.name :
                                                        m_targetAbility.AbilityActiveTex.name;

                    m_inactiveIcon.spriteName = m_targetAbility.AbilityInactiveTex.name;
                    m_inUseIcon.spriteName = m_targetAbility.AbilityActivatingTex != null ? m_targetAbility.AbilityActivatingTex.name : string.Empty;
                    m_readyText.alpha = 1.0f;
                    m_activeIcon.alpha = 1.0f;
                    // CurrentMark counts from 1, so mark 1 reads index 0 of the part's mark names.
                    m_readyText.text = StatsManager.GetPart(m_targetAbility.ShopID).PartMarkName[(m_targetAbility.CurrentMark - 1)];

                    // Update reads this manager every frame once an ability is bound.
                    m_referencedManager = m_targetAbility.MountedFS.WeaponCooldownManager;
                }
                else
                {
                    // The widget is hidden only if it was shown before; during the first polling
                    // frames Start's blank state is left as it is.
                    if (m_displayInitialized)
                    {
                        m_cooldownProgress.sliderValue = 1.0f;

                        m_activeIcon.alpha = 0;
                        m_inactiveIcon.alpha = 0;
                        m_readyText.alpha = 0;

                        m_activeIcon.alpha = 0;
                    }
                }
            }
        }
    }
}
