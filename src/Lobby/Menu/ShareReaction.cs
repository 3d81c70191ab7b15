/*
 * Records the object's local position at Start into DefaultPosition, after base setup.
 */
using UnityEngine;

public class ShareReaction : ButtonReaction
{
	public Vector3 DefaultPosition;

	protected void Start()
	{
		base.Start();
		DefaultPosition = base.transform.localPosition;
	}

	private void Update()
	{
	}
}
