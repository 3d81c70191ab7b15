// Stand-in for OVRDevice of the Oculus Rift SDK 0.2.x Unity integration; not the real SDK.
using UnityEngine;

public class OVRDevice : MonoBehaviour
{
	// no head-tracking sensor on this machine: nothing to reset
	public static bool ResetOrientation(int _sensor)
	{
		return false;
	}
}
