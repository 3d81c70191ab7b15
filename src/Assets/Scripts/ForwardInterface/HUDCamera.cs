/*
 * Registers itself as Global.HudCamera while it exists and toggles between the HUD and the docking
 * menu. The Display methods only record a request. The next Update carries it out by activating
 * one view and deactivating the other.
 */
using UnityEngine;

public class HUDCamera : MonoBehaviour {

	public HUD3D Hud;
	public DockMenu DockMenuObj;
	public Transform RadarHolder;
	public Transform CrosshairsHolder;

	private bool m_switchDisplay = false;
	private bool m_switchtoHud = false;

	// Use this for initialization
	void Awake () {
		Global.HudCamera = this;
		if (RadarHolder == null) {
			RadarHolder = GameObject.Find("Radar").transform;
		}
	}

	void OnDestroy() {
		Global.HudCamera = null;
	}
	
	// Update is called once per frame
	void Update () {
		if (m_switchDisplay) {
			SwitchDisplay(m_switchtoHud);
		}
	}

	public void DisplayHud() {
		m_switchDisplay = true;
		m_switchtoHud = true;
	}

	public void DisplayDockingBay() {
		m_switchDisplay = true;
		m_switchtoHud = false;
	}

	private void SwitchDisplay(bool _hud) {
		NGUITools.SetActive(Hud.gameObject, _hud);
		NGUITools.SetActive(DockMenuObj.gameObject, !_hud);
		m_switchDisplay = false;
	}
}
