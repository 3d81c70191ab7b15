using UnityEngine;

public class CoreAccessDoorCollision : MonoBehaviour
{
	private CoreAccessDoorTrigger m_doors;

	/// <summary>
	/// Forwards this child trigger's enter and exit events to the CoreAccessDoorTrigger on the
	/// parent, which must be present at Awake.
	/// </summary>
	private void Awake()
	{
		m_doors = base.transform.parent.GetComponent<CoreAccessDoorTrigger>();
	}

	private void OnTriggerEnter(Collider _collider)
	{
		m_doors.AddCollider(_collider);
	}

	private void OnTriggerExit(Collider _collider)
	{
		m_doors.RemoveCollider(_collider);
	}
}
