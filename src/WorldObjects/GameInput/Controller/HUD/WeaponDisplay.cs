/*
 * Runs one HUD weapon slot (the main weapon or one of two wing weapons) for the local player's
 * current ship: its name, a zero-padded ammo count, an ammo bar colored by how full it is, and a
 * damage-type icon. Update calls SetWeaponDisplay repeatedly until the ship reports the slot's
 * weapon as initialized. After that it refreshes ammo every frame and rebinds when the ship's
 * weapon in that slot changes. SwitchWeapon marks the slot active or inactive, and
 * UpdateSwitchWeapon then eases the label colors and an "Inactive" overlay over several frames
 * until they settle.
 */
using UnityEngine;

public class WeaponDisplay : MonoBehaviour
{
	/// <summary>
	/// A wing value minus 1 indexes WingWeapons; MainWeapon reads PrimaryWeapon instead.
	/// </summary>
	public enum WeaponTypes
	{
		MainWeapon = 0,
		WingWeapon1 = 1,
		WingWeapon2 = 2
	}

	public WeaponTypes WeaponID;

	private Vector4 m_inactiveNameColor = new Vector4(0.5f, 0.5f, 0.5f, 1f);

	private Vector4 m_inactiveAmmoTextColor = new Vector4(0.66f, 0.66f, 0.66f, 1f);

	private float m_inactiveAmmoBarAlpha = 0.8f;

	private UILabel m_lblAmmo;

	private UIProgressBar m_ammoBar;

	private DTypeIcon m_dTypeIcon;

	private UILabel m_lblWeaponName;

	private Vector4 m_defaultNameColor;

	private UISprite m_inactiveAmmoBar;

	private Ship m_localPlayerShip;

	private ShipMount m_targetWeapon;

	private bool m_displayInitialized;

	/// <summary>
	/// Starts true so that the first frames after binding ease into the active or inactive look.
	/// </summary>
	private bool m_switchWeapon = true;

	/// <summary>
	/// The damage-type icon is refreshed only when the weapon's mode differs from this value.
	/// </summary>
	private Stats.PartMode m_lastMode;

	private bool m_isActiveWeapon;

	private float m_maxAmmo;

	private float m_currentAmmo;

	private void Awake()
	{
		m_lblAmmo = base.transform.Find("lblAmmo").GetComponent<UILabel>();
		m_ammoBar = base.transform.Find("AmmoBar").GetComponent<UIProgressBar>();
		m_inactiveAmmoBar = m_ammoBar.transform.Find("Inactive").GetComponent<UISprite>();
		m_dTypeIcon = base.transform.Find("DTypeIcon").GetComponent<DTypeIcon>();
		m_lblWeaponName = base.transform.Find("lblWeaponName").GetComponent<UILabel>();
	}

	private void Start()
	{
		// Captured in Start as the color that an active weapon's name returns to.
		m_defaultNameColor = m_lblWeaponName.color;
	}

	private void Update()
	{
		if (m_displayInitialized)
		{
			UpdateWeaponDisplay();
			if (m_switchWeapon)
			{
				UpdateSwitchWeapon();
			}
		}
		else
		{
			SetWeaponDisplay();
		}
	}

	private void UpdateWeaponDisplay()
	{
		if (WeaponID == WeaponTypes.MainWeapon)
		{
			// A different weapon in this slot makes the display rebind to it.
			if (m_targetWeapon != ConnectedShipList.LocalPlayer.PlayerCurrentShip.PrimaryWeapon)
			{
				SetWeaponDisplay();
			}
		}
		else if (m_targetWeapon != ConnectedShipList.LocalPlayer.PlayerCurrentShip.WingWeapons[(int)(WeaponID - 1)])
		{
			SetWeaponDisplay();
		}
		if (!m_targetWeapon)
		{
			return;
		}
		m_maxAmmo = m_targetWeapon.MaxAmmo;
		m_currentAmmo = m_targetWeapon.AmmoCount;
		// Example: 12 of 40 gives 0.3, which is yellow; 0.5 and above is green and below 0.25 is
		// red. A maximum of zero gives 0 and shows red.
		float ammoRatio = ((m_maxAmmo > 0f) ? (m_currentAmmo / m_maxAmmo) : 0f);
		if (ammoRatio >= 0.5f)
		{
			m_ammoBar.BarColor = Color.green;
		}
		else if (ammoRatio >= 0.25f)
		{
			m_ammoBar.BarColor = Color.yellow;
		}
		else
		{
			m_ammoBar.BarColor = Color.red;
		}
		m_ammoBar.UpdateProgress(ammoRatio);
		// Pads to three digits, so 7 shows as 007.
		m_lblAmmo.text = $"{m_currentAmmo:000}";
		if (m_lastMode != m_targetWeapon.PartStats.CurrentMode)
		{
			m_lastMode = m_targetWeapon.PartStats.CurrentMode;
			DamageTypeManager.DamageTypes[] dTypes = m_targetWeapon.DamageTypes.DTypes;
			if (dTypes != null && dTypes.Length > 0)
			{
				// Uses the first two damage types, or the first type twice when there is only one.
				m_dTypeIcon.SetDtypes((int)dTypes[0], (int)((dTypes.Length > 1) ? dTypes[1] : dTypes[0]));
			}
		}
	}

	private void UpdateSwitchWeapon()
	{
		m_switchWeapon = false;
		// The targets copy the labels' current alpha, so only RGB eases toward the inactive
		// colors.
		m_inactiveNameColor.w = m_lblWeaponName.alpha;
		m_inactiveAmmoTextColor.w = m_lblAmmo.alpha;
		Vector4 nameColor = m_lblWeaponName.color;
		Vector4 ammoTextColor = m_lblAmmo.color;
		float inactiveBarAlpha = m_inactiveAmmoBar.alpha;
		// m_switchWeapon stays true while any part still differs from its target, so Update calls
		// this again the next frame. Color channels move at 0.5 per second and the overlay alpha
		// at 2 per second.
		if (m_isActiveWeapon)
		{
			if (nameColor != m_defaultNameColor)
			{
				nameColor = Vector4.MoveTowards(nameColor, m_defaultNameColor, 0.5f * Time.deltaTime);
				m_switchWeapon = true;
			}
			if (ammoTextColor.ToColor() != Color.white)
			{
				ammoTextColor = Vector4.MoveTowards(ammoTextColor, Color.white, 0.5f * Time.deltaTime);
				m_switchWeapon = true;
			}
			if (inactiveBarAlpha > 0f)
			{
				inactiveBarAlpha -= Time.deltaTime / 0.5f;
				m_switchWeapon = true;
			}
		}
		else
		{
			if (nameColor != m_inactiveNameColor)
			{
				nameColor = Vector4.MoveTowards(nameColor, m_inactiveNameColor, 0.5f * Time.deltaTime);
				m_switchWeapon = true;
			}
			if (ammoTextColor != m_inactiveAmmoTextColor)
			{
				ammoTextColor = Vector4.MoveTowards(ammoTextColor, m_inactiveAmmoTextColor, 0.5f * Time.deltaTime);
				m_switchWeapon = true;
			}
			if (inactiveBarAlpha < m_inactiveAmmoBarAlpha)
			{
				inactiveBarAlpha += Time.deltaTime / 0.5f;
				m_switchWeapon = true;
			}
		}
		m_lblWeaponName.color = nameColor;
		m_lblAmmo.color = ammoTextColor;
		// The step can overshoot, so the alpha is clamped to the range 0 to 0.8.
		m_inactiveAmmoBar.alpha = Mathf.Clamp(inactiveBarAlpha, 0f, m_inactiveAmmoBarAlpha);
	}

	private void SetWeaponDisplay()
	{
		if (ConnectedShipList.LocalPlayer)
		{
			m_localPlayerShip = ConnectedShipList.LocalPlayer.PlayerCurrentShip;
			if (m_localPlayerShip)
			{
				if (WeaponID == WeaponTypes.MainWeapon)
				{
					// The main weapon checks slot 0, while wing weapons check slot 1 or 2, which
					// is WeaponID itself.
					if (m_localPlayerShip.WeaponInitialized(0))
					{
						m_targetWeapon = m_localPlayerShip.PrimaryWeapon;
						m_displayInitialized = true;
						m_isActiveWeapon = true;
					}
				}
				else if (m_localPlayerShip.WeaponInitialized((int)WeaponID))
				{
					m_targetWeapon = m_localPlayerShip.WingWeapons[(int)(WeaponID - 1)];
					// A wing slot is active only when it holds the ship's current wing weapon; the
					// main slot is always active when it binds.
					m_isActiveWeapon = ((m_targetWeapon && m_targetWeapon == m_localPlayerShip.CurrentWingWeapon) ? true : false);
					m_displayInitialized = true;
				}
				if (m_targetWeapon)
				{
					m_ammoBar.gameObject.SetActive(value: true);
					m_lblWeaponName.text = m_targetWeapon.Name;
					m_lblWeaponName.alpha = 1f;
					m_lblAmmo.alpha = 1f;
					m_dTypeIcon.gameObject.SetActive(value: true);
					DamageTypeManager.DamageTypes[] dTypes = m_targetWeapon.DamageTypes.DTypes;
					if (dTypes != null && dTypes.Length > 0)
					{
						m_dTypeIcon.SetDtypes((int)dTypes[0], (int)((dTypes.Length > 1) ? dTypes[1] : dTypes[0]));
					}
				}
				else if (m_displayInitialized)
				{
					m_lblAmmo.alpha = 0f;
					m_ammoBar.gameObject.SetActive(value: false);
					m_dTypeIcon.gameObject.SetActive(value: false);
					m_lblWeaponName.alpha = 0f;
				}
			}
		}
	}

	public void SwitchWeapon(int _selectedWeapon)
	{
		m_switchWeapon = true;
		// Wing weapons are counted from 0 here: 0 matches WingWeapon1 and 1 matches WingWeapon2,
		// so MainWeapon is marked active only if -1 is passed.
		m_isActiveWeapon = (_selectedWeapon + 1 == (int)WeaponID) ? true : false;
	}
}
