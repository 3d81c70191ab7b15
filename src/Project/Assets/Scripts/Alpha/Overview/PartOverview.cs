/*
 * Shows one carrier part either as a coloured shield bar (detailed mode) or as a text state label,
 * switching the visible widget when the mode changes. The bar colour changes only when the ratio
 * crosses the 0.5 or 0.25 threshold relative to the previous ratio. Alive follows whether the last
 * ratio was exactly zero, and CarrierOverview reads it.
 */
using UnityEngine;

public class PartOverview : MonoBehaviour {
	public Carrier.CarrierPartID	PartID ;
	private UIProgressBar			m_partShield ;
	private UILabel					m_partState ;
	/// <summary>
	/// Index 0 is used above 0.5, index 1 from 0.25 to 0.5, and index 2 below 0.25 or when
	/// destroyed.
	/// </summary>
	public Color[] BarColors = new Color[3] ;
	private string[] PartStateText = { "Operational" , "Destroyed" } ;
	public bool					Alive = true ;
	private float				m_lastRatio = 1.0f ;

	void Start () {
		m_partShield = transform.Find("ShieldBar").GetComponent<UIProgressBar>() ;
		m_partShield.BarColor = BarColors[0] ;
		m_partState = transform.Find("PartState").GetComponent<UILabel>() ;
		m_partState.text = PartStateText[0] ;
		m_partState.color = BarColors[0] ;
		// The label starts hidden while the bar is shown.
		m_partState.alpha = 0.0f ;
	}

	void Update () {
	}
	
	//<!-- -----------------------------------------------------------------------------------------
	// name : SynchPartHealth
	// desc : update the health bar of the shield
	//<!-- -----------------------------------------------------------------------------------------
	public void SynchPartHealth(float _ratio, bool _detailed=true) {
		if ( _detailed ) {
			if ( !m_partShield.gameObject.activeInHierarchy ) {
				m_partShield.gameObject.SetActive(true) ;
				m_partState.alpha = 0.0f ;
			}
			m_partShield.UpdateProgress(_ratio) ;
			// Moving from 0.6 to 0.4 picks colour 1; from 0.6 straight to 0.2 skips colour 1 and
			// picks colour 2; from 0.2 back to 0.3 picks colour 1 again.
			if ( m_lastRatio <= 0.5f && _ratio > 0.5f ) {
				m_partShield.BarColor = BarColors[0] ;
			} else if ( ((m_lastRatio < 0.25f) || m_lastRatio > 0.5f) && (_ratio >= 0.25f && _ratio <= 0.5f) ) {
				m_partShield.BarColor = BarColors[1] ;
			} else if ( m_lastRatio >= 0.25f && _ratio < 0.25f ) {
				m_partShield.BarColor = BarColors[2] ;
			}
			m_lastRatio = _ratio ;
			// Only exactly 0 counts as destroyed; any small positive ratio keeps the part alive.
			if ( _ratio == 0.0f ) {
				Alive = false ;
			} else {
				Alive = true ;
			}
		} else {
			// Leaving detailed mode hides the bar and shows the state label, undoing the swap made
			// for detailed mode.
			if ( m_partShield.gameObject.activeInHierarchy ) {
				m_partShield.gameObject.SetActive(false) ;
				m_partState.alpha = 1.0f ;
			}
			if ( _ratio == 0.0f ) {
				Alive = false ;
				m_partState.text = PartStateText[1] ;
				m_partState.color = BarColors[2] ;
			} else {
				Alive = true ;
				m_partState.text = PartStateText[0] ;
				m_partState.color = BarColors[0] ;
			}
		}
	}
}
