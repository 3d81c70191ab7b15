/*
 * Drives a carrier's main cannon on a network-shared timer. Update measures time since a start
 * time that the master broadcasts through SyncTime. When the shot nears, Update turns the barrels
 * toward a point on the enemy carrier and starts the charge effects. When the timer runs out,
 * ShootMainCannons takes one point from the enemy carrier's NbPartsAlive and AquireNewTarget picks
 * the next aim point and restarts the shared timer. LateUpdate plays a barrel recoil that
 * ShootAnimBone triggers several times during the charge. StopCannonTimer and ResumeCannonTimer
 * are RPCs that freeze and restart the count.
 */
using UnityEngine;

public class CannonBattery : CarrierPart
{
	/// <summary>
	/// Each entry is an index into the enemy carrier's CannonBatteryTargetPoints. Its length is
	/// odd, so stepping by 2 with wrap-around reaches every entry over successive shots.
	/// </summary>
	private int[] m_carrierTargetPoints = new int[33]
	{
		1, 4, 2, 0, 3, 4, 1, 1, 2, 0,
		3, 2, 4, 4, 1, 0, 1, 4, 3, 2,
		4, 0, 1, 3, 3, 2, 4, 1, 0, 2,
		4, 1, 3
	};

	private Vector3 m_defaultFoward;

	[SerializeField]
	private int m_currentFireRate;

	private Carrier m_enemyCarrier;

	private bool m_sendAlert = true;

	private bool m_shooted;

	private float m_angleBetweenCannonAndCarrier;

	private float m_fireRateTimer;

	private float m_waitAfterShootingTimer;

	private int m_nextTargetIndex;

	private Vector3 m_targetPos;

	private bool m_friendly;

	private float m_startNetworkTime;

	private bool m_fxPlaying;

	private GraphicFX m_graphicFX;

	private Transform m_shotCollision;

	public Transform[] RotationTransforms;

	private Animator m_animator;

	public Transform ShootAnimTrans;

	private int m_shootAnimCounter;

	private float m_shootAnimTimer;

	/// <summary>
	/// Charge-up seconds at which a recoil kick fires. Update adds 0.25 s to each, so the seven
	/// kicks land from 7.25 s to 8.75 s after the charge effect starts.
	/// </summary>
	private float[] m_shootAnimTimes = new float[]
	{
		7f, 7.25f, 7.5f, 7.75f, 8f, 8.25f, 8.5f
	};

	private float m_shootAnimRecoil = 1.5f;

	private Vector3 m_shootAnimCurrentPos;

	private int m_shootAnimState = -1;

	private Vector3[] m_shootAnimPositions = new Vector3[2];

	private bool m_shootAnimPlay;

	public int NormalFireRate = 180;

	public int ReducedFireRate = 300;

	public int TimeToWaitAfterShooting = 5;

	public float RotationTime = 60f;

	private bool m_timerStopped = true;

	private bool m_gameWasStarted;

	/// <summary>
	/// Seconds until the next shot. For example, with a 180 s rate and a timer of 150 s, this
	/// returns 30.
	/// </summary>
	public float FiringTimer => m_currentFireRate - m_fireRateTimer;

	private void Start()
	{
		m_currentFireRate = NormalFireRate;
		Description = "The main cannon fires every 5 minutes instead of 3.";
		m_graphicFX = base.transform.Find("Visuals/Top/GraphicFX").GetComponent<GraphicFX>();
		m_shotCollision = base.transform.Find("Visuals/Top/GraphicFX/ParticleSystems/ChargeEnergy/Shot/Collision");
		m_animator = base.transform.Find("Visuals/Top").GetComponent<Animator>();
		m_shootAnimPositions[0] = (m_shootAnimCurrentPos = ShootAnimTrans.localPosition);
		m_shootAnimPositions[1] = ShootAnimTrans.localPosition + new Vector3(0f, 0f, m_shootAnimRecoil);
		// This only matters offline. When connected, Update overwrites the timer with network time
		// minus m_startNetworkTime. Offline, 140 of 180 s leaves 40 s, which is already inside the
		// aiming window.
		m_fireRateTimer = 140f;
		base.Start();
	}

	protected override void InitCarrierPart()
	{
		base.InitCarrierPart();
		if (TargetObj.TargetID != -1)
		{
			if (PhotonNetwork.isNonMasterClientInRoom && m_carrierOwner != null)
			{
				m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.CANNON_BATTERY);
			}
			m_enemyCarrier = ConnectedShipList.GetEnemyCarrier(TargetObj.TargetID);
		}
		m_defaultFoward = base.transform.forward;
		if (m_carrierOwner)
		{
			// Seeds the first target from a character code of the master client's name plus the
			// network time, taken modulo the table length. Team 2 is shifted by one so the two
			// carriers aim at different entries. AquireNewTarget wraps the index before it is
			// used.
			m_nextTargetIndex = (int)((PhotonNetwork.masterClient.name[2] + PhotonNetwork.time) % (double)m_carrierTargetPoints.Length);
			if (m_carrierOwner.TeamID == 2)
			{
				m_nextTargetIndex++;
			}
			m_friendly = ConnectedShipList.LocalPlayer.TeamID == TargetObj.ServerTeam;
		}
	}

	private void Update()
	{
		// This block runs once when the game starts. Outside the GamePlay scene the condition
		// holds on every frame, so the block runs every frame. In tutorial mode the timer stays
		// stopped.
		if ((!m_gameWasStarted && Global.GameStarted) || Application.loadedLevelName != "GamePlay")
		{
			m_gameWasStarted = true;
			AquireNewTarget();
			m_timerStopped = Global.TutorialMode;
		}
		base.Update();
		if (!m_timerStopped)
		{
			// Online, elapsed time is derived from the shared network clock, so all clients agree
			// on the firing moment. Offline, frame time is accumulated instead.
			if (PhotonNetwork.connected)
			{
				m_fireRateTimer = (float)PhotonNetwork.time - m_startNetworkTime;
			}
			else
			{
				m_fireRateTimer += Time.deltaTime;
			}
			if (m_shooted)
			{
				m_waitAfterShootingTimer += Time.deltaTime;
			}
		}
		// Firing resets the local timer. AquireNewTarget, called from ShootMainCannons, then
		// broadcasts a new start time so connected clients measure the next interval from the same
		// moment.
		if (m_fireRateTimer >= (float)m_currentFireRate)
		{
			m_fireRateTimer = 0f;
			ShootMainCannons();
			AimCannons(m_targetPos);
		}
		else if ((float)m_currentFireRate - m_fireRateTimer <= RotationTime + 7.5f)
		{
			m_waitAfterShootingTimer = 0f;
			AimCannons(m_targetPos);
			// m_sendAlert keeps the alert and the animator flag to one per shot. ShootMainCannons
			// sets it again.
			if (m_sendAlert)
			{
				m_sendAlert = false;
				string text = (m_friendly ? "Our Cannon Battery is about to fire!" : "Enemy Cannon Battery is about to fire!");
				m_animator.SetBool("PreparingShoot", true);
				if (Global.HudCamera)
				{
					Global.HudCamera.Hud.Alert(text, m_friendly);
				}
			}
			// Unity's Vector3 == compares approximately, so the charge effect starts once the
			// barrels have finished turning to face away from the target. m_fxPlaying keeps this
			// to once per cycle.
			if (RotationTransforms[0].forward == (base.transform.position - m_targetPos).normalized && !m_fxPlaying)
			{
				// The shot's collision effect is moved onto the target point so the impact visual
				// lands where the cannon is aiming.
				m_shotCollision.position = m_targetPos;
				m_fxPlaying = true;
				m_graphicFX.SetActive(true);
				m_shootAnimPlay = true;
				string chargingAlert = (m_friendly ? "Our Cannon Battery is charging up!" : "Enemy Cannon Battery is charging up!");
				if (Global.HudCamera)
				{
					Global.HudCamera.Hud.Alert(chargingAlert, m_friendly);
				}
			}
		}
		else if (RotationTransforms[0].forward != m_defaultFoward && m_waitAfterShootingTimer >= (float)TimeToWaitAfterShooting)
		{
			AimCannons(base.transform.position + m_defaultFoward);
			if (m_shooted)
			{
				m_shooted = false;
				m_fxPlaying = false;
				m_animator.SetBool("PreparingShoot", false);
			}
		}
		if (m_shootAnimPlay)
		{
			m_shootAnimTimer += Time.deltaTime;
			// m_shootAnimCounter is checked against the table length right after ShootAnimBone
			// increments it. The counter is reset before the next frame indexes the table, so it
			// never goes past the last entry.
			if (m_shootAnimTimer >= m_shootAnimTimes[m_shootAnimCounter] + 0.25f)
			{
				ShootAnimBone();
			}
			if (m_shootAnimCounter >= m_shootAnimTimes.Length)
			{
				m_shootAnimPlay = false;
				m_shootAnimTimer = 0f;
				m_shootAnimCounter = 0;
			}
		}
	}

	private void LateUpdate()
	{
		// A two-phase recoil: state 0 eases the barrel toward the recoil offset at rate 20, and
		// state 1 eases it back at rate 10. Each phase ends when the squared distance falls under
		// 0.1, and state -1 is idle.
		if (m_shootAnimState == 0)
		{
			Vector3 animPos = (m_shootAnimCurrentPos = Vector3.Lerp(m_shootAnimCurrentPos, m_shootAnimPositions[1], Time.deltaTime * 20f));
			ShootAnimTrans.localPosition = animPos;
			if (Vector3.SqrMagnitude(ShootAnimTrans.localPosition - m_shootAnimPositions[1]) < 0.1f)
			{
				m_shootAnimState = 1;
			}
		}
		else if (m_shootAnimState == 1)
		{
			Vector3 animPos = (m_shootAnimCurrentPos = Vector3.Lerp(m_shootAnimCurrentPos, m_shootAnimPositions[0], Time.deltaTime * 10f));
			ShootAnimTrans.localPosition = animPos;
			if (Vector3.SqrMagnitude(ShootAnimTrans.localPosition - m_shootAnimPositions[0]) < 0.1f)
			{
				m_shootAnimState = -1;
			}
		}
	}

	private void ShootMainCannons()
	{
		if (PhotonNetwork.isMasterClient && m_enemyCarrier != null)
		{
			// Only the master changes the enemy's NbPartsAlive, clamped at 0. Other clients only
			// reset their local state here.
			m_enemyCarrier.NbPartsAlive = Mathf.Max(0, m_enemyCarrier.NbPartsAlive - 1);
		}
		m_shooted = true;
		m_sendAlert = true;
		AquireNewTarget();
	}

	private void AimCannons(Vector3 _targetPos)
	{
		Vector3 normalized = (_targetPos - base.transform.position).normalized;
		// The step per frame is the full target angle times deltaTime divided by RotationTime,
		// converted to radians. A sweep therefore takes about RotationTime seconds whatever the
		// angle. The barrels face the opposite of the target direction, and all RotationTransforms
		// share the same forward.
		Vector3 forward = Vector3.RotateTowards(RotationTransforms[0].forward, -normalized, 0.0174532924f * (m_angleBetweenCannonAndCarrier * Time.deltaTime) / RotationTime, 3f);
		for (int i = 0; i < RotationTransforms.Length; i++)
		{
			RotationTransforms[i].forward = forward;
		}
	}

	private void AquireNewTarget()
	{
		// Example: index 32 + 2 = 34, which exceeds 33 and wraps to 1.
		m_nextTargetIndex += 2;
		if (m_nextTargetIndex >= m_carrierTargetPoints.Length)
		{
			m_nextTargetIndex -= m_carrierTargetPoints.Length;
		}
		int targetPointIndex = m_carrierTargetPoints[m_nextTargetIndex];
		if (m_enemyCarrier == null)
		{
			m_enemyCarrier = ConnectedShipList.GetEnemyCarrier(TargetObj.TargetID);
		}
		if (m_enemyCarrier != null)
		{
			m_targetPos = m_enemyCarrier.transform.TransformPoint(m_enemyCarrier.CannonBatteryTargetPoints[targetPointIndex]);
		}
		else
		{
			// If no enemy carrier is found, a fixed world point is used so the aim angle stays
			// defined.
			m_targetPos = new Vector3(700f, 0f, 0f);
		}
		Vector3 normalized = (m_targetPos - base.transform.position).normalized;
		// This angle sets the turning speed used by AimCannons for the coming aim.
		m_angleBetweenCannonAndCarrier = Vector3.Angle(m_defaultFoward, normalized);
		if (PhotonNetwork.isMasterClient)
		{
			// Broadcasting the current network time restarts every client's timer. The elapsed
			// time in Update drops back to about zero.
			photonView.RPC("SyncTime", PhotonTargets.All, (float)PhotonNetwork.time);
		}
	}

	private void ShootAnimBone()
	{
		m_shootAnimCounter++;
		m_shootAnimState = 0;
	}

	[RPC]
	protected void SyncTime(float _time)
	{
		m_startNetworkTime = _time;
	}

	[RPC]
	protected void StopCannonTimer()
	{
		Debug.Log("Cannon Battery on Carrier " + m_carrierOwner.TeamID + " Timer stopped.");
		m_timerStopped = true;
	}

	[RPC]
	protected void ResumeCannonTimer(float _restartTime)
	{
		Debug.Log("Cannon Battery Timer restarted.");
		m_timerStopped = false;
		// Restarting from the given time makes the timer read now minus _restartTime on every
		// client.
		m_startNetworkTime = _restartTime;
	}

	protected override void PartDestroyed()
	{
		base.PartDestroyed();
		// Once destroyed, the fire interval rises from NormalFireRate to ReducedFireRate, 180 to
		// 300 s by default.
		m_currentFireRate = ReducedFireRate;
	}
}
