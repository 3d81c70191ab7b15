/*
 * Component with empty Start and Update and no state.
 */
using UnityEngine;

public class PartTraits : MonoBehaviour
{

	#region Monobehaviour Functions

	void Start()
	{

	}

	void Update()
	{

	}

	#endregion
}
