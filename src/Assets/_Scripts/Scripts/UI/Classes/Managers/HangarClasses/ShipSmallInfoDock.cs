/*
 * Fills the dock's small ship-info panel from the ship currently shown by the ShipOverviewSmall
 * that holds it. The panel shows rounded stats, a weapon list with damage-type icons,
 * species-ability and add-on texts, and a shield readout refreshed every frame. Awake binds the
 * NGUI labels by child path. Start casts the inherited part holder, and InitPart and UpdateHealth
 * both read the ship through that cast.
 */
using UnityEngine;

public class ShipSmallInfoDock : ShipSmallInfoNGUI
{
	#region attributes
	/// <summary>
	/// The part holder seen as a ShipOverviewSmall; set in Start.
	/// </summary>
	private ShipOverviewSmall	m_overviewSmall;

	// Attributes
	private UILabel				m_devNameText;			// DevName text
	private UILabel				m_devDescription;		// DevDescription text
	private UILabel				m_addOnNameText;		// AddOnName text
	private UILabel				m_addOnDescription;		// AddOnDescription text

	private UILabel				m_weaponNames;			// Weapon name string
	private UILabel				m_weaponTypes;			// Weapon type string
	#endregion

	#region Initialization
	//============================================
	void	Awake()
	{
		base.Awake();

		m_devNameText		= transform.Find("StatsText/DeviceName").GetComponent<UILabel>();
		m_devDescription	= transform.Find("StatsText/DeviceDescription").GetComponent<UILabel>();
		m_addOnNameText		= transform.Find("StatsText/AddOnName").GetComponent<UILabel>();
		m_addOnDescription	= transform.Find("StatsText/AddOnDescription").GetComponent<UILabel>();

		m_weaponNames		= transform.Find("Text/WeaponNames").GetComponent<UILabel>();
		m_weaponTypes		= transform.Find("StatsText/WeaponTypes").GetComponent<UILabel>();
	}

	//============================================
	protected new void	Start()
	{
		base.Start();

		// The cast throws if the holder is not a ShipOverviewSmall.
		m_overviewSmall		= (ShipOverviewSmall)m_partHolder;
	}

	protected override void	InitPart()
	{
		InitBaseInfo();
		InitWeaponInfo();
		InitAbilities();
	}

	protected override void	InitBaseInfo()
	{
		// Integer casts truncate the stats; resistance is averaged for the mode currently
		// displayed.
		m_energyText.text	= ((int)m_overviewSmall.CurrentDisplayedShip.ShipStats.Energy).ToString();
		m_speedText.text	= ((int)m_overviewSmall.CurrentDisplayedShip.ShipStats.Speed * 0.1f).ToString();
		m_resistText.text	= ((int)m_overviewSmall.CurrentDisplayedShip.ShipStats.GetResistanceAverage(m_overviewSmall.CurrentDisplayedMode)) + "%";
		m_handlingText.text	= ((int)m_overviewSmall.CurrentDisplayedShip.ShipStats.Handling).ToString();
	}

	protected override void	InitWeaponInfo()
	{
		// Primary first
		ShipMount mount = m_overviewSmall.CurrentDisplayedShip.PrimaryWeapon;
		// The primary weapon fills row one and icon slot 0, and wing weapon i uses icon slot i+1.
		string	weapon = mount.Name;
		string	type = mount.MountedFS.WeaponType.ToString();

		// Shown first, but InitDTypesIcon hides it again when the weapon has no damage types.
		m_dTypeIcons[0].gameObject.SetActive(true);
		InitDTypesIcon(mount, 0);
		
		// Then all wings weapons
		for (int i = 0; i < m_overviewSmall.CurrentDisplayedShip.WingWeapons.Length; ++i)
		{
			mount = m_overviewSmall.CurrentDisplayedShip.WingWeapons[i];
			if (mount != null)
			{
				// Names and types are joined with newlines so the two labels line up row by row.
				weapon += '\n' + mount.Name;
				type += '\n' + mount.MountedFS.WeaponType.ToString();
				m_dTypeIcons[i + 1].gameObject.SetActive(true);
				InitDTypesIcon(mount, i + 1);
			}
			else
				m_dTypeIcons[i + 1].gameObject.SetActive(false);
		}
		m_weaponNames.text = weapon;
		m_weaponTypes.text = type;
	}

	private void	InitDTypesIcon(ShipMount _weapon, int _index)
	{
		// Shows up to two damage types; any further ones are not shown, and none hides the icon.
		if (_weapon.DamageTypes.DTypes.Length > 0)
		{
			if (_weapon.DamageTypes.DTypes.Length > 1)
				m_dTypeIcons[_index].SetDtypes((int)_weapon.DamageTypes.DTypes[0], (int)_weapon.DamageTypes.DTypes[1]);
			else
				m_dTypeIcons[_index].SetDtypes((int)_weapon.DamageTypes.DTypes[0]);
			m_dTypeIcons[_index].gameObject.SetActive(true);
		}
		else
			m_dTypeIcons[_index].gameObject.SetActive(false);
	}

	private void	InitAbilities()
	{
		// Species Abilities
		m_devNameText.text	= StatsManager.GetPart(m_overviewSmall.CurrentDisplayedShip.SpeciesAbility.ShopID).PartMarkName[m_overviewSmall.CurrentDisplayedShip.SpeciesAbility.CurrentMark - 1];
		// CurrentMark is 1-based, so mark 1 reads array index 0.
		m_devDescription.text	= StatsManager.GetPart(m_overviewSmall.CurrentDisplayedShip.SpeciesAbility.ShopID).PartShortDescription[m_overviewSmall.CurrentDisplayedShip.SpeciesAbility.CurrentMark - 1];

		//Roles
		m_addOnNameText.text	= m_overviewSmall.CurrentDisplayedShip.AddOnAbility != null ? StatsManager.GetPart(m_overviewSmall.CurrentDisplayedShip.AddOnAbility.ShopID).PartMarkName[m_overviewSmall.CurrentDisplayedShip.AddOnAbility.CurrentMark - 1] : "None";
		// With no add-on, the name label shows "None" and the description is left blank.
		m_addOnDescription.text	= m_overviewSmall.CurrentDisplayedShip.AddOnAbility != null ? StatsManager.GetPart(m_overviewSmall.CurrentDisplayedShip.AddOnAbility.ShopID).PartShortDescription[m_overviewSmall.CurrentDisplayedShip.AddOnAbility.CurrentMark - 1] : string.Empty;
	}
	#endregion

	#region MonoBehaviour
	//============================================
	//============================================
	void	Update()
	{
		// The shield value is refreshed every frame because health changes while the panel is
		// open.
		UpdateHealth();
	}
	#endregion

	protected void	UpdateHealth()
	{
		// Shows current health over maximum shield, and is skipped while no ship is displayed.
		if (m_overviewSmall.CurrentDisplayedShip)
			m_shieldText.text		= ((int)m_overviewSmall.CurrentDisplayedShip.TargetObj.TargetHealth) + "/" + m_overviewSmall.CurrentDisplayedShip.ShipStats.Shield;
	}
}
