using UnityEngine;

//==============================================================
// Attached : specs screen of the inventory (InventoryMenu.TargetScreen, PartList.SpecsScreen)
// Description : Shows the PartsCatalog data of one part on its TextMesh
//==============================================================
public class DataDisplay : MonoBehaviour
{
	private PartsCatalog m_catalog;
	private TextMesh m_text;
	private int m_partDisplayedID = -1;
	private bool m_refresh;

	private void Awake()
	{
		m_text = GetComponentInChildren<TextMesh>();
	}

	// Refreshed on Update: the catalog may not be loaded yet when the display is asked (InventoryMenu.Awake)
	private void Update()
	{
		if (m_refresh)
		{
			m_refresh = false;
			if (m_catalog == null)
				m_catalog = (PartsCatalog)FindObjectOfType(typeof(PartsCatalog));

			PartData part = m_catalog.GetPartData(m_partDisplayedID);
			string text = part.Name;

			WeaponData weapon = part as WeaponData;
			if (weapon != null)
			{
				text += "\n" + weapon.WeaponType + "\nDamage : " + weapon.Damage + "\nDamage types :";
				for (int i = 0; i < weapon.DamageType.Length; i++)
					text += " " + weapon.DamageType[i];
				text += "\nFire rate : " + weapon.FireRate + "\nAmmo : " + weapon.Ammo + "\nLock time : " + weapon.LockTime + "\nProjectiles : " + weapon.NbProjectiles;
			}
			m_text.text = text;
		}
	}

	public void UpdateDisplay(int _partID)
	{
		m_partDisplayedID = _partID;
		m_refresh = true;
	}

	public int PartDisplayedID
	{
		get { return m_partDisplayedID; }
	}
}
