/*
 * Creates a HUD indicator for an object and, each frame, shows, moves or hides it relative to the
 * local player's ship, with a second arrow-style indicator for when the object is off screen.
 * Update keeps calling InitPositioningSystem until a local player exists; that call picks ally or
 * enemy prefabs by comparing team IDs, parents the instances under the radar holder and squares
 * the distance limits. After that, UpdateIndicators checks the squared distance window,
 * UpdateCoordsOnScreen computes the screen position and the bounds, range and line-of-sight flags,
 * and the two indicator methods read those flags to decide visibility.
 */
using UnityEngine;

public class IndicatorDisplay : MonoBehaviour
{
	/// <summary>
	/// The distance label on the screen indicator is refreshed at most once per 0.1 seconds, not
	/// every frame.
	/// </summary>
	private const float INDICATOR_INFO_TIME = 0.1f;

	protected bool m_hasBeenInitialized = false;
	protected bool m_invisible = false;

	public string Name;

	public float MinDistance;
	public float MaxDistance = 650.0f;
	/// <summary>
	/// Squared copies of MinDistance and MaxDistance, compared against sqrMagnitude so no square
	/// root is needed; only InitPositioningSystem and SetMaxDistance keep them in sync.
	/// </summary>
	private float m_minDistance;
	private float m_maxDistance;
	
	public bool SeenByEnemies = false;
	protected bool m_friendlyWithLocal = false;

	public bool IgnoreRadarRange = true;

	public bool SeeThroughWall = true;

	public Transform ScreenAllyIndicatorPrefab;
	public Transform ScreenEnemyIndicatorPrefab;
	public Transform OffScreenAllyIndicatorPrefab;
	public Transform OffScreenEnemyIndicatorPrefab;

	protected TargetIndicator m_guiScreenIndicator;
	protected RadarIndicator m_guiOffScreenIndicator;
	protected Rect m_offScreenRectangle;

	protected bool m_outOfBounds = false;
	protected bool m_outOfRange = false;

	protected Vector3 m_currentPosition;
	[SerializeField]
	protected Vector3 m_coordsOnScreen;

	protected PlayerSystem m_currentPlayer;
	protected Camera m_playerCamera;
	protected bool m_hidden = false;

	/// <summary>
	/// A team of -1 makes InitPositioningSystem do nothing, so the object stays uninitialized and
	/// shows no indicator.
	/// </summary>
	protected int m_serverTeam = 1;

	protected float m_distanceWithLocalPlayer = float.PositiveInfinity;

	private float m_guiIndicatorInfoTimer;

	private void Start()
	{

	}

	protected virtual void InitPositioningSystem()
	{
		// Returning without setting m_hasBeenInitialized makes Update retry on the next frame,
		// which also covers the case where no local player exists yet.
		if (m_serverTeam != -1)
		{
			m_offScreenRectangle = Global.OffScreenRectangle;

			if (ConnectedShipList.LocalPlayer)
			{
				// Don't forget : everything is scaled by the divider
				Transform radarHolder = Global.HudCamera.RadarHolder;

				Transform screenIndicator = null;
				Transform offScreenIndicator = null;
				m_currentPlayer = ConnectedShipList.LocalPlayer;

				if (m_currentPlayer.TeamID == m_serverTeam)
				{
					m_friendlyWithLocal = true;
					screenIndicator = ScreenAllyIndicatorPrefab;
					offScreenIndicator = OffScreenAllyIndicatorPrefab;
				}
				else
				{
					screenIndicator = ScreenEnemyIndicatorPrefab;
					offScreenIndicator = OffScreenEnemyIndicatorPrefab;
				}

				if (screenIndicator)
				{
					Transform tmp = (Transform)Instantiate(screenIndicator, new Vector3(-10, -10, -10), Quaternion.identity);
					// Scale is reset to one after parenting so the radar holder's scale does not
					// carry over to the indicator.
					tmp.parent = radarHolder;
					tmp.name = "GuiScreenIndicator " + Name;
					m_guiScreenIndicator = tmp.GetComponent<TargetIndicator>();
					m_guiScreenIndicator.Name = Name;
					m_guiScreenIndicator.transform.localScale = Vector3.one;
				}

				if (offScreenIndicator)
				{
					Transform tmp = (Transform)Instantiate(offScreenIndicator, radarHolder.position, Quaternion.identity);
					tmp.parent = radarHolder;
					tmp.name = "GuiOffScreenIndicator " + Name;
					m_guiOffScreenIndicator = tmp.GetComponent<RadarIndicator>();
					m_guiOffScreenIndicator.transform.localScale = Vector3.one;
				}

				// Non-friendly objects always get MinDistance 650, whatever the inspector value;
				// squared this gives 422500.
				if (!m_friendlyWithLocal)
				{
					MinDistance = 650.0f;
				}

				m_minDistance = MinDistance * MinDistance;

				// A maximum of 0 makes the test sqMagDistance < 0 in UpdateIndicators always
				// false, so in tutorial mode both indicators stay hidden.
				if (Global.TutorialMode)
				{
					MaxDistance = 0.0f;
				}
				m_maxDistance = MaxDistance * MaxDistance;

				m_hasBeenInitialized = true;
			}
		}
	}

	private void Update()
	{
		if (m_hasBeenInitialized)
		{
			// An object is tracked only when it is not invisible and is either friendly or flagged
			// as seen by enemies; otherwise both indicators are hidden.
			if ((!m_invisible) && (SeenByEnemies || m_friendlyWithLocal))
			{
				UpdateIndicators();
			}
			else
			{
				if (m_guiScreenIndicator)
				{
					if (m_guiScreenIndicator.IsActive)
					{
						m_guiScreenIndicator.Show(false);
					}
				}

				if (m_guiOffScreenIndicator)
				{
					if (m_guiOffScreenIndicator.IsActive)
					{
						m_guiOffScreenIndicator.Show(false);
					}
				}
			}
		}
		else
		{
			InitPositioningSystem();
		}
	}

	protected virtual void UpdateIndicators()
	{
		if (m_currentPlayer != null && m_currentPlayer.PlayerCurrentShip != null)
		{
			// For example, with MaxDistance 650 the limit is 422500; an object 700 units away
			// gives 490000, so it fails the test, is hidden and m_outOfRange is set.
			float sqMagDistance = (transform.position - m_currentPlayer.PlayerCurrentShip.transform.position).sqrMagnitude;

			if (!m_currentPlayer.PlayerCurrentShip.Docked && sqMagDistance < m_maxDistance && sqMagDistance > m_minDistance)
			{
				UpdateCoordsOnScreen();

				if (m_playerCamera)
				{
 					UpdateGuiIndicator(m_hidden, m_coordsOnScreen);

					if (m_guiOffScreenIndicator)
					{
						// Only the x and y of this camera-local point are used by
						// UpdateOffScreenIndicator.
						UpdateOffScreenIndicator(m_hidden, m_playerCamera.transform.InverseTransformPoint(transform.position));
					}
				}
			}
			else
			{
				if (m_guiScreenIndicator)
				{
					if (m_guiScreenIndicator.IsActive)
					{
						m_guiScreenIndicator.Show(false);
					}
				}

				if (m_guiOffScreenIndicator)
				{
					if (m_guiOffScreenIndicator.IsActive)
					{
						m_guiOffScreenIndicator.Show(false);
					}
				}

				// Authorizing the targeting for the aiming crosshair.
				m_outOfRange = true;
			}
		}
	}
	
	protected virtual void UpdateCoordsOnScreen()
	{
		if (m_currentPlayer)
		{
			Ship playerShip = m_currentPlayer.PlayerCurrentShip;

			if (playerShip && playerShip.GetCamera())
			{
				Transform shipCenter = playerShip.transform;

				if (m_playerCamera != playerShip.GetCamera())
				{
					m_playerCamera = playerShip.GetCamera().camera;
				}

				if (m_playerCamera)
				{
					Vector3 relativeCameraPosition = Vector3.zero;
					relativeCameraPosition = m_playerCamera.WorldToViewportPoint(transform.position);
					m_coordsOnScreen = AimingArea.ConvertViewPortToHudCameraPos(relativeCameraPosition);
				}
			
				// Each flag starts true and is then ANDed with this frame's test, so it ends up
				// equal to that test's result.
				m_hidden = true;
				m_outOfRange = true;
				m_outOfBounds = true;

				bool outOfBounds = Global.HudCamera.Hud.AimingArea.IsOutOfBounds(m_coordsOnScreen);

				m_outOfBounds = m_outOfBounds && outOfBounds;

				bool outOfRangeAndInvisible = false;
				RaycastHit hit;
				Vector3 indicatorPosition = transform.position;

				float distance = Vector3.Distance(indicatorPosition, shipCenter.position);


				// With IgnoreRadarRange set, the object is never out of range, whatever the ship's
				// radar range.
				bool tmpOutOfRange = IgnoreRadarRange ? false : distance > ConnectedShipList.LocalPlayer.PlayerCurrentShip.MaxRadarRange;

				m_outOfRange = m_outOfRange && tmpOutOfRange;
				
				outOfRangeAndInvisible = tmpOutOfRange;

				// The wall check runs only for an in-range, on-screen object when SeeThroughWall
				// is off; a linecast hit on anything other than this same object counts as hidden.
				if (!outOfRangeAndInvisible && !outOfBounds && !SeeThroughWall &&
				    Physics.Linecast(shipCenter.position, indicatorPosition, out hit, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks))
				{
					CarrierPartTargetableObject hitTarget = UnityEngineExtensions.RetreiveTargetObjFromCollider(hit.collider) as CarrierPartTargetableObject;
					if (hitTarget == null || hitTarget != this)
					{
						outOfRangeAndInvisible = true;
					}
				}

				m_hidden = m_hidden && outOfRangeAndInvisible;

				m_currentPosition = transform.position;
				m_distanceWithLocalPlayer = Vector3.Distance(m_currentPosition, shipCenter.position);
			}
		}
	}

	protected virtual void UpdateGuiIndicator(bool _hidden, Vector3 _position)
	{
		if (m_guiScreenIndicator)
		{
			// Subtracting the interval rather than zeroing it keeps the remainder, so 0.13 seconds
			// leaves 0.03 toward the next refresh.
			m_guiIndicatorInfoTimer += Time.deltaTime;
			if (m_guiIndicatorInfoTimer >= INDICATOR_INFO_TIME)
			{
				m_guiIndicatorInfoTimer -= INDICATOR_INFO_TIME;
				m_guiScreenIndicator.Distance = (int)m_distanceWithLocalPlayer;
			}
			m_guiScreenIndicator.transform.localPosition = _position;
			bool nextState = (!m_outOfBounds && !m_outOfRange && !_hidden && Global.HudCamera.Hud.ShowRadar);
			// While this object is the ship's current target, its screen indicator is left in
			// whatever state it already has.
			if (m_currentPlayer.PlayerCurrentShip.TargetObj != this &&
			    nextState != m_guiScreenIndicator.IsActive)
			{
				m_guiScreenIndicator.Show(nextState);
			}
		}
	}

	protected virtual void UpdateOffScreenIndicator(bool _hidden, Vector3 _position)
	{
		// The off-screen indicator is used only when the object is out of bounds; otherwise it is
		// hidden.
		if (m_outOfBounds)
		{
			Vector2 locPos2 = (Vector2)_position;

			// A y of positive infinity means no position, and the indicator keeps its previous
			// one.
			if (locPos2.y != float.PositiveInfinity)
			{
				m_guiOffScreenIndicator.transform.localPosition = (Vector3)locPos2;
			}
			m_guiOffScreenIndicator.transform.up = (Vector3)(-locPos2);
			// The raw position is clamped to where the ray from the rectangle's centre meets the
			// off-screen rectangle edge.
			locPos2 = m_offScreenRectangle.IntersectionWithRayFromCenter(locPos2);
			if (locPos2.y != float.PositiveInfinity)
			{
				m_guiOffScreenIndicator.transform.localPosition = (Vector3)locPos2;
			}

			bool nextState = (m_outOfBounds && !m_outOfRange && !_hidden && Global.HudCamera.Hud.ShowRadar);

			if (nextState != m_guiOffScreenIndicator.IsActive)
			{
				m_guiOffScreenIndicator.Show(nextState);
			}
		}
		else if (m_guiOffScreenIndicator.IsActive)
		{
			m_guiOffScreenIndicator.Show(false);
		}
	}

	/// <summary>
	/// Use this instead of writing MaxDistance after setup, because InitPositioningSystem runs once
	/// and would not recompute the squared limit.
	/// </summary>
	public void SetMaxDistance(float _maxDistance)
	{
		this.MaxDistance = _maxDistance;
		m_maxDistance = MaxDistance * MaxDistance;
	}

	/// <summary>
	/// Hides both indicators when this component is disabled, since the indicators are separate
	/// objects under the radar holder and would otherwise stay visible.
	/// </summary>
	void OnDisable()
	{
		if (this != null)
		{
			if (m_guiScreenIndicator)
			{
				m_guiScreenIndicator.Show(false);
			}

			if (m_guiOffScreenIndicator)
			{
				m_guiOffScreenIndicator.Show(false);
			}
		}
	}
	#region Accessors
	public int ServerTeam
	{
		get
		{
			return m_serverTeam;
		}
		set
		{
			m_serverTeam = value;
		}
	}

	public bool OutOfBounds
	{
		get
		{
			return m_outOfBounds;
		}
	}

	public bool Hidden
	{
		get
		{
			return m_hidden;
		}
	}

	public Vector3 CoordsOnScreen
	{
		get
		{
			return m_coordsOnScreen;
		}
	}


	public float DistanceWithPlayer
	{
		get
		{
			return m_distanceWithLocalPlayer;
		}
	}

	public bool Invisible
	{
		get
		{
			return m_invisible;
		}
		set
		{
			m_invisible = value;
		}
	}
	#endregion
}
