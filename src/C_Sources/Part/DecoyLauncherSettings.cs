/*
 * Inspector-set flags and values for a decoy launcher part, with no behaviour of its own.
 */
using UnityEngine;

public class DecoyLauncherSettings : SpecificPartSettings
{
	public bool		Explosive = false;
	public bool		Kamikaze = false;
	public bool		RealDamage = false;
	public bool		RemoteDetonation = false;
	public bool		IgnoreDamage = false;
	public float	LifeTime = 0.0f;
	public float	Life = 0.1f;
}
