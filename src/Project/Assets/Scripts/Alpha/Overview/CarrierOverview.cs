/*
 * Shows the parts, integrity dots and cannon timer of whichever Carrier was last passed to
 * SetDisplayedCarrier, and does nothing in Update until one is set. Start caches child widgets by
 * hierarchy path and files every PartOverview child under its PartID. On each refresh tick, Update
 * pushes the carrier's alive-part count and part health into those widgets. When the carrier's
 * team differs from the last one seen, it swaps the ally and enemy widgets. That swap also sets
 * m_allyDisplay, which picks the dot bar that IntegretyPoints reads and writes.
 */
using UnityEngine;

public class CarrierOverview : MonoBehaviour {
	private Carrier  m_displayedCarrier = null ;
	private int		 m_currentPlayerTeam = 0 ;
	private DotBar	 m_allyIntegrityPoints = null ;
	private DotBar	 m_enemyIntegrityPoints = null ;
	private Transform m_allyIntPtsHolder ;
	private Transform m_enemyIntPtsHolder ;
	private string[] DISPLAY_TEXT = { "[Alt] See Ally Carrier" , "[Alt] See Enemy Carrier" } ;
	private Vector4[] CARRIER_COLOR = new Vector4[2] ;	// 0 for orange, 1 for green
	/// <summary>
	/// Starts at -1 so the first Update after a carrier is set always runs the team-switch block,
	/// as long as no TeamID is -1.
	/// </summary>
	private int		 m_lastDisplayedCarrier = -1 ;
	private bool	 m_allyDisplay = true ;
	public float	 RefreshRate = 0.2f ;
	private float	 m_refreshTimer = 0.0f ;
	/// <summary>
	/// Indexed by (int)PartID, so every PartID must be 0 to 8; slots with no matching child stay
	/// null and are skipped on refresh.
	/// </summary>
	private PartOverview[] m_partsOverview = new PartOverview[9] ;
	private UIWidget m_allyCarrierOverview ;
	private UIWidget m_enemyCarrierOverview ;
	private UILabel m_cannonTimer ;
	private UILabel m_displayText ;
	
	void Start () {
		m_currentPlayerTeam = Global.LocalPlayerSystem.TeamID ;
		
		CARRIER_COLOR[0] = Global.ORANGE ;
		CARRIER_COLOR[1] = Global.LIGHT_GREEN ;
		
		m_allyIntPtsHolder = transform.Find("IntegrityPoints/AllyPoints") ;
		m_allyIntegrityPoints = m_allyIntPtsHolder.Find("Points").GetComponent<DotBar>() ;
		m_enemyIntPtsHolder = transform.Find("IntegrityPoints/EnemyPoints") ;
		m_enemyIntegrityPoints = m_enemyIntPtsHolder.Find("Points").GetComponent<DotBar>() ;
		// Enemy widgets start hidden to match the default ally display.
		m_enemyIntPtsHolder.gameObject.SetActive(false) ;
		m_displayText = transform.Find("AltDisplay").GetComponent<UILabel>() ;
		m_cannonTimer = transform.Find("CannonTimer").GetComponent<UILabel>() ;
		
		m_allyCarrierOverview = transform.Find("Overview/AllyCarrier").GetComponent<UITexture>() ;
		m_enemyCarrierOverview = transform.Find("Overview/EnemyCarrier").GetComponent<UITexture>() ;
		m_enemyCarrierOverview.alpha = 0.0f ;
		
		InitPartsOverview() ;
	}
	//<!-- -----------------------------------------------------------------------------------------
	// name : InitPartsOverview
	// desc : init parts overview
	//<!-- -----------------------------------------------------------------------------------------
	void InitPartsOverview() {
		// Called without includeInactive, GetComponentsInChildren returns only active parts.
		PartOverview[] lPartOv = transform.Find("PartsOverview").GetComponentsInChildren<PartOverview>() ;
		for ( int i = 0 ; i < lPartOv.Length ; i++ ) {
			// If two children share a PartID, the later one in the list replaces the earlier.
			m_partsOverview[(int)lPartOv[i].PartID] = lPartOv[i] ;
		}
	}
	
	void Update () {
		if ( m_displayedCarrier ) {
			m_refreshTimer += Time.deltaTime ;
			// Subtracting instead of zeroing keeps the leftover time, e.g. 0.25 with a rate of 0.2
			// leaves 0.05; at most one refresh runs per frame.
			if ( m_refreshTimer >= RefreshRate ) {
				m_refreshTimer -= RefreshRate ;
				// Runs before the team check below, so on the frame the team changes, the dot bar
				// of the previous side is updated.
				if ( IntegretyPoints.CurrentNumber != m_displayedCarrier.NbPartsAlive ) {
					IntegretyPoints.CurrentNumber = m_displayedCarrier.NbPartsAlive ;
				}
				UpdatePartsOverview() ;
			}
			
			// Only a team change triggers the swap; switching to another carrier of the same team
			// keeps the current widgets.
			if ( m_lastDisplayedCarrier != m_displayedCarrier.TeamID ) {
				m_allyDisplay = m_currentPlayerTeam == m_displayedCarrier.TeamID ;
				m_displayText.text = DISPLAY_TEXT[m_allyDisplay.ToInt()] ;
				if ( m_allyDisplay ) {
					m_allyIntPtsHolder.gameObject.SetActive(true) ;
					m_enemyIntPtsHolder.gameObject.SetActive(false) ;
					m_allyCarrierOverview.alpha = 1.0f ;
					m_enemyCarrierOverview.alpha = 0.0f ;
				} else {
					m_allyIntPtsHolder.gameObject.SetActive(false) ;
					m_enemyIntPtsHolder.gameObject.SetActive(true) ;
					m_allyCarrierOverview.alpha = 0.0f ;
					m_enemyCarrierOverview.alpha = 1.0f ;
				}
				m_cannonTimer.color = CARRIER_COLOR[(int)m_allyDisplay.ToInt()] ;
				m_lastDisplayedCarrier = m_displayedCarrier.TeamID ;
			}
		}
	}
	//<!-- -----------------------------------------------------------------------------------------
	// name : UpdatePartsOverview
	// desc : update parts overview
	//<!-- -----------------------------------------------------------------------------------------
	void UpdatePartsOverview() {
		float lTimerValue = m_displayedCarrier.CannonBatteryFiringTimer ;
		// Minutes, then seconds padded to two digits: 125.7 gives 2 and 5.7, shown as "2:05".
		m_cannonTimer.text = string.Format("{0:0}",(int)(lTimerValue/60.0f)) + ":"
							+ string.Format("{0:00}",(int)(lTimerValue%60.0f)) ;
		for ( int i = 0 ; i < m_partsOverview.Length ; i++ ) {
			if ( m_partsOverview[i] != null ) {
				bool lIsDestroyed = m_displayedCarrier.IsPartDestroyed((int)m_partsOverview[i].PartID) ;
				// The player's own carrier shows real health ratios, while another team's carrier
				// shows only alive (1.0) or destroyed (0.0).
				if ( m_currentPlayerTeam == m_displayedCarrier.TeamID ) {
					if ( !lIsDestroyed ) {
						m_partsOverview[i].SynchPartHealth(m_displayedCarrier.GetCarrierPartHealthRatio((int)m_partsOverview[i].PartID),true) ;
					} else {
						// A destroyed part is sent 0 only while still marked Alive, so it is
						// pushed once rather than every tick.
						if ( m_partsOverview[i].Alive ) {
							m_partsOverview[i].SynchPartHealth(0.0f, true) ;
						}
					}
				} else {
					if ( !lIsDestroyed ) {
						m_partsOverview[i].SynchPartHealth(1.0f,false) ;
					} else {
						if ( m_partsOverview[i].Alive ) {
							m_partsOverview[i].SynchPartHealth(0.0f,false) ;
						}
					}
				}
			}
		}
	}
	
	//<!-- -----------------------------------------------------------------------------------------
	// name : SetDisplayedCarrier
	// desc : let the overview know which carrier we are looking at
	//<!-- -----------------------------------------------------------------------------------------
	public void SetDisplayedCarrier(Carrier _carrier) {
		m_displayedCarrier = _carrier ;
		// Priming the timer to RefreshRate makes the next Update refresh at once instead of
		// waiting a full period.
		m_refreshTimer = RefreshRate ;
	}
	//<!-- -----------------------------------------------------------------------------------------
	// name : IntegretyPoints
	// desc : return the dot bar we are displaying (ally or enemy)
	//<!-- -----------------------------------------------------------------------------------------
	DotBar IntegretyPoints {
		get { return (m_allyDisplay) ? m_allyIntegrityPoints : m_enemyIntegrityPoints ; }
		// Writes into whichever dot bar field matches the current display side.
		set {
			if ( m_allyDisplay ) {
				m_allyIntegrityPoints = value ;
			} else {
				m_enemyIntegrityPoints = value ;
			}
		}
	}
	public int CurrentDisplayedCarrierTeam {
		// Returns -1 when no carrier has been set.
		get { return (m_displayedCarrier ? m_displayedCarrier.TeamID : -1) ; }
	}
}
