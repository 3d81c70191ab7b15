using UnityEngine;

public class SyncPartStats : MonoBehaviour 
{
	
	public LobbySystem Lobby;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
