/*
 * A component whose Unity messages are all empty, so it does nothing at runtime.
 */
using UnityEngine;

public class TurretPlaceholder : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
	}
}
