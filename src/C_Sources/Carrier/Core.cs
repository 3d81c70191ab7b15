/*
 * The core carrier part. ActivePurge starts a charge-up on the child ProgressiveExplosionManager
 * and a countdown that calls Activated when it reaches zero. It also sends other clients the start
 * time so their countdowns finish together. Damage resets regeneration only to 0.6, and
 * destruction deactivates the whole GameObject.
 */
using UnityEngine;

public class Core : CarrierPart
{
	private ProgressiveExplosionManager m_corePurgeExplosion;

	private float m_purgeActivationTimer;

	public float PurgeActivationDelay = 5f;

	private void Start()
	{
		Description = "Carrier loses 2 Integrity instead of 1.";
		base.Start();
		m_corePurgeExplosion = GetComponentInChildren<ProgressiveExplosionManager>();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
		{
			// The explosion's owner ID is only set on non-master clients here.
			m_corePurgeExplosion.OwnerTargetID = TargetObj.TargetID;
			if (m_carrierOwner != null) m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.CORE);
		}
	}

	private void Update()
	{
		base.Update();
		if (m_purgeActivationTimer > 0f)
		{
			m_purgeActivationTimer -= Time.deltaTime;
			if (m_purgeActivationTimer <= 0f && m_corePurgeExplosion)
			{
				m_corePurgeExplosion.Activated();
			}
		}
	}

	public void ActivePurge()
	{
		if (m_corePurgeExplosion)
		{
			m_purgeActivationTimer = PurgeActivationDelay;
		}
		m_corePurgeExplosion.ChargeUp();
		photonView.RPC("SendCorePurgeLoading", PhotonTargets.Others, PhotonNetwork.time);
	}

	public override void ReceivedDamage()
	{
		// This replaces the base reset to 0. Regeneration restarts at 60% of its rate after a hit
		// instead of from zero.
		m_recoverLerp = 0.6f;
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		base.gameObject.SetActive(value: false);
	}

	[RPC]
	private void SendCorePurgeLoading(double _serverTime)
	{
		// Network delay is subtracted so every client finishes together. Example: a delay of 5 s
		// received 0.2 s after sending leaves 4.8 s.
		m_purgeActivationTimer = PurgeActivationDelay - (float)(PhotonNetwork.time - _serverTime);
		m_corePurgeExplosion.ChargeUp();
	}
}
