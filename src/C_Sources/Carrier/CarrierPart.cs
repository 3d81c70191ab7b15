/*
 * The base for carrier parts. Awake copies health and name into the targetable object. Start reads
 * the team, target ID and local pose from Photon instantiation data. Update retries
 * InitCarrierPart each frame until the part is attached to the GameObject named "Carrier" plus its
 * team and registered with ConnectedShipList. After that, the master regenerates health, and a
 * one-time destruction check lowers the carrier's NbPartsAlive and calls PartDestroyed, which
 * subclasses override to apply their penalty.
 */
using UnityEngine;

public class CarrierPart : Photon.MonoBehaviour
{
	public bool IsDummyPart;

	public float Max_Health;

	public float RecoverTime = 15f;

	public float RegenerationRate;

	public int NBPoints;

	public string Name;

	public string Description;

	/// <summary>
	/// This runs from 0 to 1 over RecoverTime seconds after the last damage and scales
	/// regeneration. ReceivedDamage resets it.
	/// </summary>
	protected float m_recoverLerp;

	protected Carrier m_carrierOwner;

	public CarrierPartTargetableObject TargetObj;

	protected Vector3 m_prefabPosition;

	protected Quaternion m_prefabRotation;

	/// <summary>
	/// This makes the destruction branch in Update fire only once.
	/// </summary>
	protected bool m_wasAlive;

	protected bool m_hasBeenInitialized;

	public Carrier CarrierOwner
	{
		get
		{
			return m_carrierOwner;
		}
		set
		{
			m_carrierOwner = value;
		}
	}

	public bool HasBeenInitialized => m_hasBeenInitialized;

	protected void Awake()
	{
		m_wasAlive = true;
		TargetObj.TargetHealth = Max_Health;
		TargetObj.MaxTargetHealth = (int)Max_Health;
		TargetObj.Name = Name;
		base.name = Name;
	}

	protected void Start()
	{
		object[] instantiationData = photonView.instantiationData;
		if (instantiationData != null)
		{
			// The layout is team, target ID, local position, local rotation. Without data, the
			// part gets team 0 and target ID 0.
			SetCarrierPart((int)instantiationData[0], (int)instantiationData[1], (Vector3)instantiationData[2], (Quaternion)instantiationData[3]);
		}
		else
		{
			SetCarrierPart(0, 0, Vector3.zero, Quaternion.identity);
		}
	}

	protected virtual void InitCarrierPart()
	{
		// A TargetID of -1 means the part is not assigned yet. The part stays uninitialised, and
		// Update calls this again next frame.
		if (TargetObj.TargetID == -1)
		{
			return;
		}
		if (!IsDummyPart)
		{
			GameObject gameObject = GameObject.Find("Carrier" + TargetObj.ServerTeam);
			if (gameObject)
			{
				m_carrierOwner = gameObject.GetComponent<Carrier>();
				// The part is parented under the carrier's Parts child, and the stored pose is
				// applied in that local space.
				base.transform.parent = gameObject.transform.Find("Parts");
				base.transform.localRotation = m_prefabRotation;
				base.transform.localPosition = m_prefabPosition;
				m_hasBeenInitialized = true;
			}
		}
		else
		{
			m_hasBeenInitialized = true;
		}
		if (m_hasBeenInitialized)
		{
			ConnectedShipList.AddTargetableObject(TargetObj, TargetObj.IsTurret, IsDummyPart);
		}
	}

	protected void Update()
	{
		if (m_hasBeenInitialized)
		{
			if (PhotonNetwork.isMasterClient && !TargetObj.IsTargetDestroyed)
			{
				if (m_recoverLerp < 1f)
				{
					m_recoverLerp += Time.deltaTime / RecoverTime;
				}
				if (RegenerationRate > 0f)
				{
					if (TargetObj.TargetHealth < Max_Health && !TargetObj.IsTargetDestroyed)
					{
						// Example: with RegenerationRate 10, RecoverTime 15 and 7.5 s since the
						// last hit, the lerp is 0.5. The part regains 5 × CarrierPartRegenRatio
						// health per second.
						TargetObj.TargetHealth += Mathf.Lerp(0f, RegenerationRate, m_recoverLerp) * m_carrierOwner.CarrierPartRegenRatio * Time.deltaTime;
					}
					else if (TargetObj.TargetHealth > Max_Health)
					{
						TargetObj.TargetHealth = Max_Health;
					}
				}
			}
			if (m_wasAlive && TargetObj.IsTargetDestroyed)
			{
				// Only the master subtracts NBPoints from the carrier total, clamped at 0.
				// PartDestroyed still runs on every client.
				if (!IsDummyPart && PhotonNetwork.isMasterClient && (CarrierOwner.NbPartsAlive -= NBPoints) < 0)
				{
					CarrierOwner.NbPartsAlive = 0;
				}
				m_wasAlive = false;
				PartDestroyed();
			}
		}
		else
		{
			InitCarrierPart();
		}
	}

	public virtual void ReceivedDamage()
	{
		m_recoverLerp = 0f;
	}

	public void SetCarrierPart(int _teamID, int _targetID, Vector3 _prefabPosition, Quaternion _prefabRotation)
	{
		TargetObj.ServerTeam = _teamID;
		TargetObj.TargetID = _targetID;
		m_prefabPosition = _prefabPosition;
		m_prefabRotation = _prefabRotation;
	}

	protected virtual void PartDestroyed()
	{
		TargetObj.DisableIndicators();
	}
}
