/*
 * Coordinates a group of child ProgressiveExplosions. Start links each one to this manager, a
 * rising edge of Trigger fires all of them at once, and HitShip damages each ship at most once per
 * activation, either through an optional DamageType or directly. An optional ChargeUpFX child is
 * shown by ChargeUp and hidden on activation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressiveExplosionManager : Photon.MonoBehaviour {
	public bool Trigger = false;
	private bool m_wastriggered = false;

	public float Damage;
	protected DamageType m_dTypes;
	protected GraphicFX m_chargeUpFX;

	private ProgressiveExplosion[] m_progressiveExplosionsArray = new ProgressiveExplosion[0];
	private List<ShipTargetableObject> m_hitShips = new List<ShipTargetableObject>();

	public int OwnerID = -1;
	public int OwnerTargetID = -1;
	
	void Start () {
		m_dTypes = GetComponent<DamageType>();

		m_progressiveExplosionsArray = GetComponentsInChildren<ProgressiveExplosion>();

		for (int i = 0; i < m_progressiveExplosionsArray.Length; i++) {
			m_progressiveExplosionsArray[i].SetManager(this);
		}

		Transform chargeUpFX = transform.Find("ChargeUpFX");
		if (chargeUpFX) {
			m_chargeUpFX = chargeUpFX.GetComponent<GraphicFX>();
		}
	}
	
	void Update () {
		// Acts only on the change from false to true; Trigger must go false again before another
		// activation can happen.
		if (Trigger && !m_wastriggered) {
			Trigger = true;
			m_wastriggered = true;

			Activated();
		} else if (!Trigger && m_wastriggered) {
			m_wastriggered = false;
		}
	}

	public void Activated() {
		// Clearing the list here lets ships hit in the previous activation take damage again.
		m_hitShips.Clear();

		for (int i = 0; i < m_progressiveExplosionsArray.Length; i++) {
			m_progressiveExplosionsArray[i].TriggerExplosion();
		}

		if (m_chargeUpFX) {
			m_chargeUpFX.SetActive(false);
		}
	}

	public void ChargeUp() {
		if (m_chargeUpFX) {
			m_chargeUpFX.SetActive(true);
		}
	}

	#region Damage Dealing
	public void HitShip(ShipTargetableObject _target, float _damageRatio) {
		if (!m_hitShips.Contains(_target)) {
			m_hitShips.Add(_target);

			if (m_dTypes) {
				// Damage scales by the reporting explosion's ratio, e.g. Damage 100 and
				// DamageRatio 0.5 deal 50.
				m_dTypes.Affect(_target, Damage * _damageRatio, OwnerID, OwnerTargetID);
			} else {
				_target.ReceiveDamage(Damage * _damageRatio, OwnerID, OwnerTargetID);
			}
		}
	}
	#endregion
}
