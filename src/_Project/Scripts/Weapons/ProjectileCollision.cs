/*
 * Trigger relay on a collider nested three levels below a Projectile. It filters hits and forwards
 * allowed ones to the projectile's CollisionEnter, but only where IsLocalPlayer is true. With
 * DynamicIgnoreCollision set, hits rejected by the weapon's target-type and team rules get
 * Physics.IgnoreCollision, so that pair stops raising triggers.
 */
using UnityEngine;

public class ProjectileCollision : Photon.MonoBehaviour {
	public bool SmallTargetOnly;
	public bool DynamicIgnoreCollision;
	
	Projectile m_parentProjectile;

	void Start() {
		// A parent set earlier through SetParentProjectile takes priority; otherwise the
		// great-grandparent transform's Projectile is used.
		if(m_parentProjectile == null)
			m_parentProjectile = transform.parent.parent.parent.GetComponent<Projectile>();
	}

	void OnTriggerEnter(Collider _collider) {
		var skipAfterCollision = false;
		if(DynamicIgnoreCollision && m_parentProjectile) {
			var hitObj = _collider.RetreiveTargetObjFromCollider();
			if(hitObj != null) {
				var collisionAllowed = false;
				if(
					((hitObj is CarrierPartTargetableObject && m_parentProjectile.OwnerWeapon.WeaponMount.WLS.Parts) 
							|| hitObj is ShipTargetableObject && m_parentProjectile.OwnerWeapon.WeaponMount.WLS.Ships)
						&& m_parentProjectile.OwnerWeapon.ElligibleTeamHit(hitObj)
				) {
					// With SmallTargetOnly, a target named "Hull" is refused even when its type
					// and team pass.
					if(!SmallTargetOnly || hitObj.Name != "Hull")
						collisionAllowed = true;
				}
				
				if(!collisionAllowed) {
					if(collider.enabled && _collider.enabled)
						Physics.IgnoreCollision(collider, _collider);
					skipAfterCollision = true;
				}
			}
			else if(SmallTargetOnly) {
				skipAfterCollision = true;
				if(collider.enabled && _collider.enabled)
					Physics.IgnoreCollision(collider, _collider);
			}
		}
		
		if(!skipAfterCollision && m_parentProjectile && m_parentProjectile.IsLocalPlayer)
			m_parentProjectile.CollisionEnter(_collider);
	}
	
	public void SetParentProjectile(Projectile _parent) {
		m_parentProjectile = _parent;
	}
}
