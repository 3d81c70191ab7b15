using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine: no objects, no prefabs, no input, time at zero.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Host.Reset();
		PhotonNetwork.ResetOffline();
		Host.ThrowExceptions = true;
	}

	public void Dispose()
	{
		Host.Reset();
		PhotonNetwork.ResetOffline();
	}
}
