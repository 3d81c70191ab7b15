/*
 * Relays a networked teleport RPC to a Teleport script, which SetTeleportScripRef must store
 * before any RPC arrives.
 */
using UnityEngine;

public class MultiPhaseTeleport : MultiPhaseWeapon {

	private Teleport m_teleportScript;

	public void SetTeleportScripRef(Teleport _script){
		m_teleportScript = _script;
	}

	/// <summary>
	/// Passes the target ID and both positions through unchanged; m_teleportScript does the
	/// teleport itself.
	/// </summary>
	[RPC]
	private void PerformTeleport(int _targetID, Vector3 _entrancePos, Vector3 _arrival){
		m_teleportScript.PerformTeleport(_targetID, _entrancePos, _arrival);
	}
}
