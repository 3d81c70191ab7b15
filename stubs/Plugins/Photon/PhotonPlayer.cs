// Stand-in for PhotonPlayer of Photon Unity Networking classic (Exit Games); not the real PUN.
public class PhotonPlayer
{
	public readonly int ID;
	public readonly bool isLocal;
	public string name;
	public readonly ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();

	internal PhotonPlayer(int _id, string _name, bool _isLocal)
	{
		ID = _id;
		name = _name;
		isLocal = _isLocal;
	}

	public bool isMasterClient
	{
		get { return PhotonNetwork.masterClient == this; }
	}

	public override string ToString()
	{
		return "#" + ID.ToString("00") + " '" + name + "'";
	}
}
