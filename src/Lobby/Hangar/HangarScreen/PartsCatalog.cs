/*
 * Builds a fixed in-memory catalog of three part lists in Awake and looks up parts by numeric ID.
 * GetPartData chooses one list from the ID's range, scans it for a matching PartID, and otherwise
 * returns one shared default part. SetCatalog must run before any lookup, because the lists are
 * null until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartsCatalog : MonoBehaviour
{
	private List<WeaponData> m_mainWeaponList;

	private List<WeaponData> m_secondaryWeaponList;

	private List<WeaponData> m_specialAbilitiesList;

	/// <summary>
	/// Fallback returned for every unmatched ID. It is the same instance on every call, with PartID
	/// 0 and Name "Default".
	/// </summary>
	private PartData m_defaultPart;

	private void Awake()
	{
		m_defaultPart = new PartData();
		m_defaultPart.PartID = 0;
		m_defaultPart.Name = "Default";
		// Runs in Awake, so lookups from other scripts' Start already see filled lists.
		SetCatalog();
	}

	private void Update()
	{
	}

	private void SetCatalog()
	{
		m_mainWeaponList = new List<WeaponData>();
		// A new damage-type array is built for each entry, so no two entries share one array
		// instance.
		PartData.DamageTypes[] damageType = new PartData.DamageTypes[3]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.IGNITION,
			PartData.DamageTypes.PERFORATION
		};
		m_mainWeaponList.Add(new WeaponData(14000, "Tibodo Mk.1", "Particle Lance", 10, damageType, 0.1f, 200, 0f, 1, true));
		damageType = new PartData.DamageTypes[2]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.IGNITION
		};
		m_mainWeaponList.Add(new WeaponData(14010, "Troll Valley mk.1", "Missile Launcher", 1, damageType, 0.15f, 200, 0.5f, 1, false));
		damageType = new PartData.DamageTypes[2]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.PERFORATION
		};
		m_mainWeaponList.Add(new WeaponData(14020, "Rotarion .50", "Chain Gun", 2, damageType, 0.1f, 200, 0f, 1, false));
		damageType = new PartData.DamageTypes[3]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.IGNITION,
			PartData.DamageTypes.PERFORATION
		};
		m_mainWeaponList.Add(new WeaponData(14030, "Zenit", "Frag Howitzer", 10, damageType, 0.5f, 200, 0.5f, 1, false));
		m_secondaryWeaponList = new List<WeaponData>();
		damageType = new PartData.DamageTypes[2]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.IGNITION
		};
		m_secondaryWeaponList.Add(new WeaponData(15000, "Etios Class 1", "Missile Launcher", 20, damageType, 2f, 15, 2f, 3, false));
		damageType = new PartData.DamageTypes[3]
		{
			PartData.DamageTypes.DETONATION,
			PartData.DamageTypes.IGNITION,
			PartData.DamageTypes.PERFORATION
		};
		m_secondaryWeaponList.Add(new WeaponData(15010, "Scrombor Class 2", "Particle Lance", 5, damageType, 0.1f, 200, 0f, 1, true));
		damageType = new PartData.DamageTypes[2]
		{
			PartData.DamageTypes.IGNITION,
			PartData.DamageTypes.PERFORATION
		};
		m_secondaryWeaponList.Add(new WeaponData(15020, "PepperBox-13", "Scatter Gun", 20, damageType, 2f, 15, 0.5f, 1, false));
		damageType = new PartData.DamageTypes[2]
		{
			PartData.DamageTypes.IGNITION,
			PartData.DamageTypes.DETONATION
		};
		m_secondaryWeaponList.Add(new WeaponData(15030, "Haides Class 1", "Ignition field", 10, damageType, 0.15f, 100, 0f, 0, true));
		m_specialAbilitiesList = new List<WeaponData>();
		// Special abilities get empty damage-type arrays rather than null.
		damageType = new PartData.DamageTypes[0];
		m_specialAbilitiesList.Add(new WeaponData(21040, "Supplies Grade 1", "Shield supply", 1, damageType, 1f, 1, 1f, 1, true));
		damageType = new PartData.DamageTypes[0];
		m_specialAbilitiesList.Add(new WeaponData(21041, "Supplies Grade 2", "Ammo supply", 1, damageType, 1f, 1, 1f, 1, false));
		damageType = new PartData.DamageTypes[0];
		m_specialAbilitiesList.Add(new WeaponData(21042, "Supplies Grade 3", "Energy supply", 1, damageType, 1f, 1, 1f, 1, false));
		damageType = new PartData.DamageTypes[0];
		m_specialAbilitiesList.Add(new WeaponData(21043, "Supplies Grade 4", "General supply", 1, damageType, 1f, 1, 1f, 1, false));
	}

	public PartData GetPartData(int _partID)
	{
		// The upper bounds are exclusive, so 14999 and 15999 match no range and return the default
		// part.
		if (_partID >= 14000 && _partID < 14999)
		{
			for (int i = 0; i < m_mainWeaponList.Count; i++)
			{
				if (m_mainWeaponList[i].PartID == _partID)
				{
					return m_mainWeaponList[i];
				}
				// The guard stops the scan after index 1001 and pauses the editor; a list with
				// fewer entries never reaches it.
				if (i > 1000)
				{
					Debug.LogError("For index is over 1000");
					Debug.Break();
					break;
				}
			}
		}
		else if (_partID >= 15000 && _partID < 15999)
		{
			for (int j = 0; j < m_secondaryWeaponList.Count; j++)
			{
				if (m_secondaryWeaponList[j].PartID == _partID)
				{
					return m_secondaryWeaponList[j];
				}
				if (j > 1000)
				{
					Debug.LogError("For index is over 1000");
					Debug.Break();
					break;
				}
			}
		}
		else if (_partID >= 21000 && _partID < 21999)
		{
			// This list has no index guard, unlike the two above.
			for (int k = 0; k < m_specialAbilitiesList.Count; k++)
			{
				if (m_specialAbilitiesList[k].PartID == _partID)
				{
					return m_specialAbilitiesList[k];
				}
			}
		}
		// Reached when the ID is out of range or no entry in the chosen list matches.
		return m_defaultPart;
	}
}
