using UnityEngine;

public class DebugHangar : MonoBehaviour {
	
	#region Member Variables
	
	/// <summary>Username used for connecting </summary>
	public string User;
	
	/// <summary>Password used for connecting </summary>
	public string Password;
	
	bool initialized = false;
	
	#endregion Member Variables

	// Use this for initialization
	void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {
		Global.LocalPlayerSystem = this.GetComponent<PlayerSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
		#region DEBUG TO CONNECT DIRECTLY TO HANGAR
		if(!initialized)
		{
			initialized = true;
			
			string ErrorString = string.Empty;
			if(DatabaseManager.LogUser(User, Global.Md5Sum(Password + Global.SecretKey).ToLower(), ref ErrorString))
			{
				int playerID = Global.LocalPlayerSystem.UserDatabaseID;
				
				if (!StatsManager.StatsLoadedOnLogin) StartCoroutine(DatabaseManager.RequestAllPartStats(playerID));
				StartCoroutine(DatabaseManager.RequestPlayerShipsCoroutine(playerID));
				if (StatsManager.StatsLoadedOnLogin) StartCoroutine(StatsManager.InitPlayerHangarCatalog(true));
			}
			else
			{
				Debug.LogError(ErrorString = "Could not connect " + User);
			}
		}
		#endregion
	
	}
}
