// Stand-in for OVRCameraController of the Oculus Rift SDK 0.2.x Unity integration; not the real SDK.
using UnityEngine;

public class OVRCameraController : MonoBehaviour
{
	public Transform FollowOrientation;
}
