/*
 * A trigger on the carrier that sends a dock request for the local player's ship when it enters
 * and is not destroying, leaving the dock, or already docked. Decoys are excluded. For the local
 * player's own team, Update looks up the Dock on the GameObject named "DockTeam" until it is
 * found.
 */
using UnityEngine;

public class DockingCollision : MonoBehaviour
{
	protected Carrier m_ownerCarrier;

	protected Dock m_dock;

	public Dock DockingBay => m_dock;

	protected void Start()
	{
		m_ownerCarrier = base.transform.parent.GetComponent<Carrier>();
	}

	protected void Update()
	{
		if (m_ownerCarrier.TeamID != -1 && Global.LocalPlayerSystem.TeamID == m_ownerCarrier.TeamID && m_dock == null)
		{
			Transform transform = GameObject.Find("DockTeam").transform;
			if (transform)
			{
				m_dock = transform.GetComponent<Dock>();
			}
		}
	}

	protected virtual void OnTriggerEnter(Collider _collider)
	{
		// Only colliders named BCollider count.
		if (_collider.name == "BCollider")
		{
			TargetableObject targetableObject = _collider.RetreiveTargetObjFromCollider();
			if (targetableObject && targetableObject is ShipTargetableObject && !(targetableObject is DecoyTargetableObject))
			{
				ShipTargetableObject shipTargetableObject = (ShipTargetableObject)targetableObject;
				if (shipTargetableObject.OwnerShip.IsLocalPlayer && !shipTargetableObject.OwnerShip.IsDestroying && !shipTargetableObject.OwnerShip.LeavingDock && !shipTargetableObject.OwnerShip.Docked)
				{
					m_dock.DockingRequest(shipTargetableObject.OwnerShip);
				}
			}
		}
	}
}
