/*
 * Swaps a HUD element between its authored local transform, captured in Awake, and the
 * inspector-set Oculus position and rotation, and turns off any UIAnchor in Oculus mode so it
 * cannot reposition the element.
 */
using UnityEngine;

public class OculusPositioner : MonoBehaviour {
	#region Public Variables
	public Vector3 OculusPos;
	public Vector3 OculusRot;
	#endregion

	#region Member Variables
	private Vector3 m_normalPos;
	private Vector3 m_normalRot;

	private UIAnchor m_anchor;
	#endregion

	#region Monobehaviour Methods
	void Awake() {
		m_normalPos = transform.localPosition;
		m_normalRot = transform.localRotation.eulerAngles;

		m_anchor = GetComponent<UIAnchor>();
	}
	
	void Update () {
	
	}
	#endregion

	#region Transform Methods
	public void SwitchTransform(bool _oculus) {
		if (m_anchor) {
			// The anchor is turned back on when leaving Oculus mode.
			m_anchor.enabled = !_oculus;
		}

		if (_oculus) {
			transform.localPosition = OculusPos;
			transform.localRotation = Quaternion.Euler(OculusRot);
		} else {
			transform.localPosition = m_normalPos;
			transform.localRotation = Quaternion.Euler(m_normalRot);
		}
	}
	#endregion
}
