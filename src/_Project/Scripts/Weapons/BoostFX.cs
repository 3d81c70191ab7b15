/*
 * Toggles four child GraphicFX effects for a charge phase and a boost phase, picking the
 * local-player or other-player variant from the _local flag. Each phase has its own started flag,
 * so repeated start or stop calls do nothing until the opposite call comes. With NoCharge set, the
 * charge children are never looked up and charge calls are ignored.
 */
using UnityEngine;

public class BoostFX : MonoBehaviour {
	public bool NoCharge;

	GraphicFX m_boostCharge;
	GraphicFX m_boost;

	GraphicFX m_boostChargeOther;
	GraphicFX m_boostOther;

	bool m_chargeStarted;
	bool m_boostStarted;

	// Use this for initialization
	void Awake () {
		// NoCharge must already be set when Awake runs, because the charge children are only
		// looked up here.
		if(!NoCharge) {
			m_boostCharge = transform.Find("BoostChargeFX").GetComponent<GraphicFX>();
			m_boostChargeOther = transform.Find("BoostChargeOtherFX").GetComponent<GraphicFX>();
		}
		
		m_boost = transform.Find("BoostFX").GetComponent<GraphicFX>();
		m_boostOther = transform.Find("BoostOtherFX").GetComponent<GraphicFX>();
	}
	
	void Start() {
		m_boostOther.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void StartCharge(bool _local) {
		// Start charge
		if(!NoCharge && !m_chargeStarted) {
			// The started flag is shared by both variants, so StopCharge and StopBoost must get
			// the same _local value as the matching start call to switch off the child that was
			// switched on.
			if(_local)
				m_boostCharge.SetActive(true);
			else
				m_boostChargeOther.SetActive(true);
			m_chargeStarted = true;
		}
	}

	public void StopCharge(bool _local) {
		// Stop charge
		if(!NoCharge && m_chargeStarted) {
			if(_local)
				m_boostCharge.SetActive(false);
			else
				m_boostChargeOther.SetActive(false);
			m_chargeStarted = false;
		}
	}
	
	public void StartBoost(bool _local) {
		// Start boost
		if(!m_boostStarted) {
			if(_local)
				m_boost.SetActive(true);
			else
				m_boostOther.SetActive(true);
			m_boostStarted = true;
		}
	}

	public void StopBoost(bool _local) {
		// Stop boost
		if(m_boostStarted) {
			if(_local)
				m_boost.SetActive(false);
			else
				m_boostOther.SetActive(false);
			m_boostStarted = false;
		}
	}
}
