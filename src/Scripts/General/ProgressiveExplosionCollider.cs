/*
 * Forwards trigger contacts from an explosion's collider to the parent explosion's manager, but
 * only for ship targets and only when PhotonNetwork.player matches
 * ConnectedShipList.LocalPlayer.TheOwner, so other clients ignore the contact.
 */
using UnityEngine;

public class ProgressiveExplosionCollider : Photon.MonoBehaviour {
	#region Member Variables
	private ProgressiveExplosion m_parent;
	#endregion
	
	#region Monobehaviour Methods
	void Start () {
		m_parent = transform.parent.GetComponent<ProgressiveExplosion>();
	}
	
	void Update () {
	
	}
	#endregion

	#region Internal Collision
	void OnTriggerEnter(Collider _collider) {
		if (PhotonNetwork.player != ConnectedShipList.LocalPlayer.TheOwner)
			return;

		TargetableObject tobj = _collider.RetreiveTargetObjFromCollider();
		if (tobj && tobj is ShipTargetableObject && m_parent.Manager) {
			m_parent.Manager.HitShip(((ShipTargetableObject)tobj), m_parent.DamageRatio);
		}
	}
	#endregion
}
