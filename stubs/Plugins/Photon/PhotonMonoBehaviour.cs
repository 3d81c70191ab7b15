// Stand-in for Photon.MonoBehaviour of Photon Unity Networking classic (Exit Games); not the real PUN.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}
