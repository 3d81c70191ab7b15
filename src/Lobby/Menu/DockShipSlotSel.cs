/*
 * ButtonReaction with empty Start and activation, so it does nothing.
 */
using System;

public class DockShipSlotSel : ButtonReaction
{
	private void Start()
	{
	}

	protected override void Activated(object _sender, EventArgs _e)
	{
	}
}
