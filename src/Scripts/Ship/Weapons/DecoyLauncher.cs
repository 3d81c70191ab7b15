/*
 * Launches decoys whose behaviour flags, life time and life come from DecoyLauncherSettings on the
 * current mark's YinMode settings holder. SyncStats reads these values, and the properties expose
 * them read-only.
 */
using UnityEngine;

public class DecoyLauncher : ProjectileLauncher
{
	public Decoy.DecoyTypes DecoyType;

	private bool m_explosive;
	private bool m_kamikaze;
	private bool m_realDamage;
	private bool m_remoteDetonation;
	private bool m_ignoreDamage;
	private float m_lifeTime;
	private float m_life;

	protected void Awake()
	{
		base.Awake();
		m_updatePosOffsetModifier = 0;
	}

	public override void SyncStats(StatsModifier _ownerStats)
	{
		// Without a holder or settings component the previous values are kept, and the base sync
		// runs afterwards either way.
		if(WeaponMount.CurrentMarkInfo.YinMode.SpecificPartSettingsHolder)
		{
			DecoyLauncherSettings newSettings = WeaponMount.CurrentMarkInfo.YinMode.SpecificPartSettingsHolder.GetComponent<DecoyLauncherSettings>();
			if(newSettings)
			{
				m_explosive = newSettings.Explosive;
				m_kamikaze = newSettings.Kamikaze;
				m_realDamage = newSettings.RealDamage;
				m_remoteDetonation = newSettings.RemoteDetonation;
				m_ignoreDamage = newSettings.IgnoreDamage;
				m_lifeTime = newSettings.LifeTime;
				m_life = newSettings.Life;
			}
		}
		base.SyncStats(_ownerStats);
	}

	/// <summary>
	/// Forwards kamikaze activation to the decoy stored under that ID in the current mode's
	/// projectile list.
	/// </summary>
	[RPC]
	private void SendActivateKamikazeState(int _projectileID, int _dealerTargetID)
	{
		((Decoy)CurrentModeProjectilesList[_projectileID]).SendActivateKamikazeState(_dealerTargetID);
	}

	public bool Explosive
	{
		get
		{
			return m_explosive;
		}
	}

	public bool RealDamage
	{
		get
		{
			return m_realDamage;
		}
	}

	public bool RemoteDetonation
	{
		get
		{
			return m_remoteDetonation;
		}
	}

	public bool Kamikaze
	{
		get
		{
			return m_kamikaze;
		}
	}

	public bool IgnoreDamage
	{
		get
		{
			return m_ignoreDamage;
		}
	}

	public float LifeTime
	{
		get
		{
			return m_lifeTime;
		}
	}

	public float Life
	{
		get
		{
			return m_life;
		}
	}
}
