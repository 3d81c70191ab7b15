// Stand-in for PUN classic's PhotonHandler (Exit Games): hands the queued network events out once a frame; not the real PUN.
using UnityEngine;

internal class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.DispatchIncoming();
	}
}
