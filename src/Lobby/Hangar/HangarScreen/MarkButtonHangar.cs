/*
 * Mark button that also times successive activations against DoubleClickDelay seconds.
 */
using System;
using UnityEngine;

public class MarkButtonHangar : MarkButton
{
	private bool m_doubleClicked;

	public float DoubleClickDelay = 0.4f;

	private float m_doubleClickStartTime = -1f;

	protected void Start()
	{
		base.Start();
	}

	private void Update()
	{
	}

	public void Press()
	{
		// Calls the base handler directly, which skips this class's click timing.
		base.Activated(null, null);
	}

	protected override void Activated(object _sender, EventArgs _e)
	{
		base.Activated(_sender, _e);
		float time = Time.time;
		// Example: clicks at 1.0s and 1.3s differ by 0.3 < 0.4, so this is a double click and the
		// start time stays 1.0.
		if (time - m_doubleClickStartTime < DoubleClickDelay)
		{
			m_doubleClicked = true;
		}
		else
		{
			m_doubleClickStartTime = time;
		}
		if (m_doubleClicked)
		{
			m_doubleClicked = false;
		}
	}
}
