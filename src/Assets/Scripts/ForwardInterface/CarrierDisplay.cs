/*
 * Mirrors a referenced carrier on the HUD each frame. The dot bar shows how many carrier parts are
 * still alive, and a label shows the cannon battery timer as minutes and seconds.
 */
using UnityEngine;

public class CarrierDisplay : MonoBehaviour {
	public Carrier ReferencedCarrier;

	private UILabel m_lblCannonTimer;
	private DotBar m_integrityPoints;

	// Use this for initialization
	void Awake() {
		m_lblCannonTimer = transform.Find("Timer").GetComponent<UILabel>();
		m_integrityPoints = transform.Find("IntegrityPoints").GetComponent<DotBar>();
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (ReferencedCarrier) {
			if (m_integrityPoints.CurrentNumber != ReferencedCarrier.GetCarrierNbPartsAlive()) {
				m_integrityPoints.CurrentNumber = ReferencedCarrier.GetCarrierNbPartsAlive();
			}
			float timer = ReferencedCarrier.CannonBatteryFiringTimer;
			// Whole minutes and two-digit seconds, both truncated; e.g. 125.7 seconds gives 2 and
			// 5, shown as "2:05".
			m_lblCannonTimer.text = string.Format("{0:0}", (int)(timer / 60)) + ":" + string.Format("{0:00}", (int)(timer % 60));
		}
	}
}
