//==============================================================
// Description : Catalog entry of a weapon or ability part (PartsCatalog)
//==============================================================
public class WeaponData : PartData
{
	public string WeaponType;
	public int Damage;
	/// <summary>
	/// Kept by reference from the constructor, not copied; the specs display lists each entry in
	/// order.
	/// </summary>
	public DamageTypes[] DamageType;
	public float FireRate;
	public int Ammo;
	public float LockTime;
	public int NbProjectiles;
	public bool IsContinuous;

	/// <summary>
	/// Arrays are stored as given, so later changes to the caller's damage type array show in this
	/// entry.
	/// </summary>
	public WeaponData(int _partID, string _name, string _weaponType, int _damage, DamageTypes[] _damageType, float _fireRate, int _ammo, float _lockTime, int _nbProjectiles, bool _isContinuous)
	{
		PartID = _partID;
		Name = _name;
		WeaponType = _weaponType;
		Damage = _damage;
		DamageType = _damageType;
		FireRate = _fireRate;
		Ammo = _ammo;
		LockTime = _lockTime;
		NbProjectiles = _nbProjectiles;
		IsContinuous = _isContinuous;
	}
}
