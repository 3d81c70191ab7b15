/*
 * A dock trigger that clears a ship's LeavingDock flag when it passes through. Decoys are not
 * excluded here. Start and Update call the protected base methods.
 */
using UnityEngine;

public class LeavingDockCollision : DockingCollision
{
	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
		base.Update();
	}

	protected override void OnTriggerEnter(Collider _collider)
	{
		if (_collider.name == "BCollider")
		{
			TargetableObject targetableObject = _collider.RetreiveTargetObjFromCollider();
			if (targetableObject && targetableObject is ShipTargetableObject)
			{
				ShipTargetableObject shipTargetableObject = (ShipTargetableObject)targetableObject;
				if (shipTargetableObject.OwnerShip.LeavingDock)
				{
					shipTargetableObject.OwnerShip.LeavingDock = false;
				}
			}
		}
	}
}
