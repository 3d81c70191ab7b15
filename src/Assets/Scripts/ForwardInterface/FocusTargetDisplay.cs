/*
 * Shows the player's focused target as a name, a distance and a health bar, and refreshes the
 * distance and health each frame while a target is set. ChangeFocusTarget swaps the target and
 * points the FocusCamera at ship targets. With null, it clears and hides the widgets, and Start
 * calls it that way so the display begins hidden.
 */
using UnityEngine;

public class FocusTargetDisplay : MonoBehaviour {

	private TargetableObject m_focusedTarget;
	private UIProgressBar m_targetHealth;
	private UILabel m_targetDistance;
	private Transform m_targetNameHolder;
	private UILabel m_targetName;
	private FocusCamera m_focusCamera;

	// Use this for initialization
	void Start () {
		m_focusCamera = GameObject.Find("HUD/FocusCamera").GetComponent<FocusCamera>();
		m_targetHealth = transform.Find("ShieldBar").GetComponent<UIProgressBar>();
		m_targetDistance = transform.Find("Distance").GetComponent<UILabel>();
		m_targetNameHolder = transform.Find("TargetName");
		m_targetName = m_targetNameHolder.Find("Label").GetComponent<UILabel>();

		ChangeFocusTarget(null);
	}
	
	// Update is called once per frame
	void Update () {
		if (m_focusedTarget) {
			// Distance is truncated to whole units.
			m_targetDistance.text = ((int)m_focusedTarget.DistanceWithPlayer).ToString();
			m_targetHealth.UpdateProgress(m_focusedTarget.TargetHealth, m_focusedTarget.MaxTargetHealth);
		}
	}

	public void ChangeFocusTarget(TargetableObject _to) {
		m_focusedTarget = _to;
		if (_to) {
			if (!m_targetNameHolder.gameObject.activeInHierarchy) {
				m_targetNameHolder.gameObject.SetActive(true);
			}
			if (!m_targetHealth.gameObject.activeInHierarchy) {
				m_targetHealth.gameObject.SetActive(true);
			}

			m_targetName.text = _to.Name;
			if (_to is ShipTargetableObject) {
				// Only ship targets retarget the camera; other targets leave it on whatever it
				// followed before.
				m_focusCamera.Target = _to.transform;
			}
		} else {
			m_targetHealth.UpdateProgress(1, 1);
			m_targetDistance.text = string.Empty;
			m_focusCamera.Target = null;
			m_targetName.text = string.Empty;
			m_targetNameHolder.gameObject.SetActive(false);
			m_targetHealth.gameObject.SetActive(false);
		}
	}

	public bool HasTarget() {
		// Unity's overloaded comparison also treats a destroyed target as no target.
		return m_focusedTarget != null;
	}

	public bool IsTargetPart() {
		return m_focusedTarget is CarrierPartTargetableObject;
	}
	public string FocusName{
		get{
			// This is the label text, so it is empty once the target has been cleared.
			return m_targetName.text;
		}
	}
}
