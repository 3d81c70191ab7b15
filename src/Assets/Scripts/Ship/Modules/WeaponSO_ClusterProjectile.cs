/*
 * Projectile that carries NB_ProjectilesInstantiated child projectiles. Update retries
 * InitProjectiles each frame until the mount's owner target ID is not -1. The master client spawns
 * each child over the network and broadcasts SetProjectiles. Other clients find each child by this
 * object's path plus the prefab name and " #n". Each child found is bound to the mount's launcher.
 */
using UnityEngine;

public class ClusterProjectile : Projectile
{
	public Transform ProjectilePrefab;

	public int NB_ProjectilesInstantiated = 0;
	protected Projectile[] m_projectilesList;
	protected bool m_projectilesHaveBeenInitlialized = false;

	// Use this for initialization
	void Start () {
		base.Start ();
		// The list is sized here, so InitProjectiles depends on Start having run first.
		m_projectilesList = new Projectile[NB_ProjectilesInstantiated];
	}

	void InitProjectiles() {
		Mount parent = OwnerWeapon.WeaponMount;
		if(parent && parent.Owner && ProjectilePrefab) 
		{
			Transform indivProj = null;
			int browseMountOwnerId = parent.WLS.OwnerTargetID;
			for(int i = 0; i < NB_ProjectilesInstantiated; i++) 
			{
				if(PhotonNetwork.isMasterClient) 
				{
					// The child spawns one unit ahead along this projectile's forward. It gets the
					// index i+1 and this object's path, the same values other clients use to build
					// the name they search for.
					indivProj = PhotonNetwork.Instantiate("_Projectiles/"+ProjectilePrefab.name, m_transform.position+m_transform.forward, m_transform.rotation, 1, new object[] { browseMountOwnerId, parent.Name, i+1, m_transform.GetGameObjectPath() }).transform;
					PhotonView indivProjectileView = indivProj.GetComponent<PhotonView>();
					indivProjectileView.RPC("SetProjectiles", PhotonTargets.All, browseMountOwnerId, parent.Name, i+1, m_transform.GetGameObjectPath());
				}
				else if(PhotonNetwork.isNonMasterClientInRoom) 
				{
					indivProj = GameObject.Find(m_transform.GetGameObjectPath()+"/"+ProjectilePrefab.name + " #"+(i+1).ToString()).transform;
				}

				// If a child is not found, its entry stays null.
				if(indivProj) {
					m_projectilesList[i] = indivProj.GetComponent<Projectile>();
					m_projectilesList[i].SetOwnerWeapon((ProjectileLauncher)parent.MountedFS);
				}
			}

			// Outside a room neither branch sets the flag, so Update keeps retrying.
			if(PhotonNetwork.isMasterClient) {
				m_projectilesHaveBeenInitlialized = true;
			}
			else if(PhotonNetwork.isNonMasterClientInRoom) {
				m_projectilesHaveBeenInitlialized = true;
			}
		}
	}

	// Update is called once per frame
	void Update() {
		base.Update ();

		if(m_projectilesHaveBeenInitlialized == false && OwnerWeapon.WeaponMount.WLS.OwnerTargetID != -1) {
			InitProjectiles();
		}
	}
	
	public override void FireProjectile(Vector3 _position, Vector3 _forward)
	{
		base.FireProjectile(_position, _forward);
	}
}
