using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class CarrierPartTargetableObject : TargetableObject
{
	public enum AlertLevel
	{
		FIRST = 0,
		SECOND,
		COUNT
	}

	// All dynamic locking parts have something they follow
	// We have a dedicated list for those, so that in one frame, we are only updating
	// 8 of them (which is the max scope we thought we should ever have).
	// This means that, even if we have 5 crazy powerful locking parts, we won't have
	// problems with frame rate depending of the network. Of course, they will visually
	// jump between each refresh, but this shouldn't be a *huge* problem.
	private static int m_currentDynamicLockUpdatable = 0;
	private static List<int> m_dynamicLockList = new List<int>(0);
	private const int MAX_DYNAMIC_LOCK_UPDATABLE = 8;

	public bool IsTurret = false;

	// Alert
	private string[] m_alertMessage = new string[] { "25%", "50%", "75%" };
	private float[] m_alertLevelRatio = new float[] { 0.25f, 0.5f, 0.75f };
	private bool[] m_alertLevelDisplayed = new bool[] { false, false, false };
	public bool DisplayAlert = true;


	private bool m_50Displayed = false;
	private bool m_25Displayed = false;

	// References
	private CarrierPart m_part;
	private List<Collider> m_partColliders = new List<Collider>();
	
	// Parameters
	// Locking colliders
	private Collider[] m_lockingColliders;
	public Transform RefTransformer;
	public Transform[] HitColliderContainers;
	public int DynamicLockID = -1;
	private Vector3 m_thisPos;
	private bool m_updateThisFrame;

	protected override void Start()
	{
		base.Start();

		if (!m_dynamicLockList.Contains(DynamicLockID) && Name != "Hull" && !IsTurret)
		{
			m_dynamicLockList.Add(DynamicLockID);
		}

		// Reference Transformers
		if (RefTransformer == null)
		{
			RefTransformer = m_transform;
		}

		m_part = GetComponent<CarrierPart>();

		Transform lockingCollidersContainer = m_transform.Find("LockingColliders");
		if (lockingCollidersContainer)
		{
			Transform[] collidersTransform = lockingCollidersContainer.FindAllInAllChildren("Collider");
			m_lockingColliders = new Collider[collidersTransform.Length];

			int tmpId = -1;
			for (int i = 0; i < collidersTransform.Length; ++i)
			{
				tmpId = int.Parse(collidersTransform[i].name.Substring("Collider".Length, 1));
				m_lockingColliders[tmpId - 1] = collidersTransform[i].GetComponent<Collider>();
			}
		}
		else
		{
			Debug.LogError("Could not retrieve locking colliders for part " + Name);
		}

		foreach (Transform T in HitColliderContainers)
		{
			m_partColliders.AddRange(T.GetComponentsInChildren<Collider>());
		}

		m_thisPos = m_transform.position;
	}

	protected override void InitDistanceBetweenLockingPoints()
	{
		if (IsTurret || name == "Hull")
		{
			base.InitDistanceBetweenLockingPoints();
		}
		else
		{
			m_maxSquareDistanceBetweenLockingPoints = 150 * 150;
		}
	}

	private void Update()
	{
		if ((!IsTurret && name != "Hull") || m_updateThisFrame)
		{
			base.Update();
		}

		m_updateThisFrame = !m_updateThisFrame;
	}

	protected override void UpdateLockablePointPos(bool _inRange)
	{
		if (LockRefPoints != null && m_playerCamera != null && !IsTurret && name != "Hull")
		{
			// Update this only if this target is being currently updated
			bool thisOneIsTheChosenOne = m_dynamicLockList[m_currentDynamicLockUpdatable] == DynamicLockID;
			if (thisOneIsTheChosenOne)
			{
				// We have to update this one, pass to the list
				++m_currentDynamicLockUpdatable;
				if (m_currentDynamicLockUpdatable >= m_dynamicLockList.Count)
				{
					m_currentDynamicLockUpdatable = 0;
				}

				if (_inRange)
				{
					Vector3 closestPoint;
					
					// First pass to get the closest point
					closestPoint = m_playerCamera.WorldToViewportPoint(RefTransformer.TransformPoint(LockRefPoints[0])) - new Vector3(0.5f, 0.5f, 0);
					closestPoint *= 2f;
					closestPoint.z *= 0.0002f;
					int closestPointNumber = 0;
					int i = 1;
					Vector3 closestPointScreen;
					while (i < LockRefPoints.Length)
					{
						closestPointScreen = m_playerCamera.WorldToViewportPoint(RefTransformer.TransformPoint(LockRefPoints[i])) - new Vector3(0.5f, 0.5f, 0);
						closestPointScreen *= 2f;
						closestPointScreen.z *= 0.0002f;
						// if it's in front of us
						if (closestPointScreen.z > 0f)
						{
							// and closer to the center than the previous
							if (closestPointScreen.sqrMagnitude < closestPoint.sqrMagnitude)
							{
								closestPoint = closestPointScreen;
								closestPointNumber = i;
							}
						}
						++i;
					}

					if (closestPoint.z > 0)
					{
						// We now know the closest point. Now, let's make sure we are positionned in front of it relatively to the camera.
						Vector3 camPos = Global.MainCamera.transform.position;
						Vector3 camFrwd = camPos + Global.MainCamera.transform.forward * 600.0f;
						Vector3 partPos = RefTransformer.TransformPoint(LockRefPoints[closestPointNumber]);

						// We find the closest point on a line perpendicular to the camera (Project image of logic vector onto camera plane vector) 
						camFrwd = Vector3.Project(partPos - camPos, camFrwd - camPos) + camPos;


						Ray ray;

						Vector3 camToPartEnd = (camFrwd - camPos).normalized;

						bool transparentHit = false;
						ray = new Ray(camPos, camFrwd - camPos);
						RaycastHit hitData;
						if (RaycastPartColliders(ray, out hitData, 600.0f))
						{
							// if we hit something... put the logic vector in front of it
							camFrwd = hitData.point - camToPartEnd * 2.0f;
							transparentHit = true;

							// And if we are a transparent part, make sure we are further than the player so that the collider is used any time no matter what position the player is in
							if (hitData.collider == m_lockingColliders[0])
							{
								camFrwd += (hitData.point - camPos).normalized;
							}
						}


						// We retrieve the direction from the end of the camera to the part
						Vector3 diffVectorEndTarget = (partPos - camFrwd);

						// We create a capsule (since we don't want any erratic behaviour) to check for collisions 
						ray = new Ray(camFrwd, diffVectorEndTarget);
						bool hitSomething = false;

						// Just ray cast this thing first, maybe it will collide, instead of doing a sweep test
						if (transparentHit)
						{
							hitSomething = RaycastPartColliders(ray, out hitData, 600.0f);
						}
						else
						{
							// Sweep test
							// We want to make sure we're only hitting targetable object
							RaycastHit[] sweepTestHit = Physics.CapsuleCastAll(camFrwd - camToPartEnd * 3.0f, camFrwd + camToPartEnd * (4.0f), 2.0f, diffVectorEndTarget.normalized,
													diffVectorEndTarget.magnitude, Global.CarrierMask);
							for (int j = sweepTestHit.Length - 1; j >= 0; --j)
							{
								if (IsPartCollider(sweepTestHit[j].collider))
								{
									hitSomething = true;
									hitData = sweepTestHit[j];
									j = 0;
								}
							}
						}
						
						// If we hit something (with our capsule) we adapt
						if (hitSomething)
						{
							// Push us back out there where we have to..
							partPos = hitData.point + (hitData.point - camFrwd).normalized * (hitData.collider == m_lockingColliders[0] ? 1.0f : 0.5f);
						}
						
						// We cast a last ray between the camera and the vector to make sure nothing is happening
						// since we might go back in some places
						ray = new Ray(camPos, partPos - camPos);
						if (RaycastPartColliders(ray, out hitData, 600.0f))
						{
							partPos = hitData.point;

							// And if we are a transparent part, make sure we are further than the player so that the collider is used any time no matter what position the player is in
							if (hitData.collider == m_lockingColliders[0])
							{
								partPos += (hitData.point - camPos).normalized * 2.0f;
							}
						}

						// We don't want to be things too quickly, cause we don't have no more angularvelocity to help us
						m_thisPos = partPos;
					}
					// If we're not in front of us, or if we are hidden, we default to the center position to avoid weird flickering
					else
					{
						m_thisPos = m_transform.position;
					}
				}
			}

			// We update it every frame for smooth transition
			m_lockingColliders[0].transform.position = Vector3.Lerp(m_lockingColliders[0].transform.position, m_thisPos, 5.0f * Time.deltaTime);
			LockablePoints[0] = m_lockingColliders[0].transform.localPosition;
		}
	}

	protected void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		if (RefTransformer != null)
		{
			// Draw Generic Points given the rotation
			for (int i = 0; i < LockRefPoints.Length; ++i)
			{
				Gizmos.DrawCube(RefTransformer.TransformPoint(LockRefPoints[i]), Vector3.one * 10f);
			}
		}
	}

	public override void ReceiveDamageAndTypes(float _damage, DamageTypeManager.DamageTypes[] _types, float[] _time, int _dealerPhotonPlayerID, int _dealerTargetID)
	{
		base.ReceiveDamageAndTypes(_damage, _types, _time, _dealerPhotonPlayerID, _dealerTargetID);
		if (m_part)
		{
			m_part.ReceivedDamage();
		}
	}

	public override void SendHealth(float _health, bool _shield, bool _ammo, bool _energy, string[] _dealers)
	{
		if (!IsTurret && DisplayAlert && ServerTeam == ConnectedShipList.LocalPlayer.TeamID)
		{
			// when damaged
			if (m_serverCurrentHealth > _health)
			{
				for (int i = 0; i < (int)AlertLevel.COUNT; ++i)
				{
					if (_health <= m_maxHealth * m_alertLevelRatio[i] && !m_alertLevelDisplayed[i])
					{
						m_alertLevelDisplayed[i] = true;
						SendAlert((AlertLevel)i);
						i = (int)AlertLevel.COUNT;
					}
				}
			}
			// When healed
			else if (m_serverCurrentHealth < _health)
			{
				for (int i = 0; i < (int)AlertLevel.COUNT; ++i)
				{
					if (_health >= m_maxHealth * m_alertLevelRatio[i] && m_alertLevelDisplayed[i])
					{
						m_alertLevelDisplayed[i] = false;
						i = (int)AlertLevel.COUNT;
					}
				}
			}
		}
		base.SendHealth(_health, _shield, _ammo, _energy, _dealers);
	}

	public void SendAlert(AlertLevel _level)
	{
		string alertMsg = "Our " + Name + " is below " + m_alertMessage[(int)_level] + "!";
		Global.HudCamera.Hud.Alert(alertMsg, false);
	}

	private bool RaycastPartColliders(Ray _ray, out RaycastHit _hit, float _range)
	{
		bool result = false;

		if (Physics.Raycast(_ray, out _hit, _range, Global.CarrierMask))
		{
			result = IsPartCollider(_hit.collider);
		}

		return result;
	}

	private bool IsPartCollider(Collider _collider)
	{
		return (m_partColliders.Contains(_collider));
	}

	protected override void Destroyed()
	{
		base.Destroyed();

		if (!IsTurret)
		{
			if (Name != "Hull")
			{
				if (m_currentDynamicLockUpdatable == DynamicLockID)
				{
					++m_currentDynamicLockUpdatable;
				}

				m_dynamicLockList.Remove(DynamicLockID);

				if (m_currentDynamicLockUpdatable >= m_dynamicLockList.Count)
				{
					m_currentDynamicLockUpdatable = 0;
				}
			}
			bool isEnemy = ConnectedShipList.LocalPlayer.TeamID != m_serverTeam;
			string alertMsg = (isEnemy ? "Allies have destroyed the " : "Enemies have destroyed your ") + Name;
			Global.HudCamera.Hud.Alert(alertMsg, isEnemy);
		}
	}

	public Collider GetLockingCollider(int _index)
	{
		if (m_lockingColliders != null)
		{
			if (_index < m_lockingColliders.Length)
			{
				return m_lockingColliders[_index];
			}
			else
			{
				Debug.LogError("Trying to lock a point that does not exists. Probably trying to get collider from another part than this one");
			}
		}
		else
		{
			Debug.LogError("The colliders weren't retrieved for the part " + Name + TargetID + " but we ask for them.");
		}

		return null;
	}
}
