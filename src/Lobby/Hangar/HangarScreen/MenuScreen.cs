/*
 * Screen root that is shown or hidden by toggling its GameObject.
 */
using UnityEngine;

public class MenuScreen : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public virtual void Activate()
	{
		base.gameObject.SetActive(true);
		// Broadcast only after activation, and no receiver is required.
		base.gameObject.BroadcastMessage("StayDisabled", SendMessageOptions.DontRequireReceiver);
	}

	public void Deactivate()
	{
		base.gameObject.SetActive(false);
	}
}
