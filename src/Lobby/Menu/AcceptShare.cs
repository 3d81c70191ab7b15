/*
 * ShareReaction whose activation override is empty, so activation does nothing.
 */
using System;

public class AcceptShare : ShareReaction
{
	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
	}

	protected override void Activated(object _sender, EventArgs _e)
	{
	}
}
