using UnityEngine;

public class AlertSender : MonoBehaviour 
{
	
	#region Member Variables
	
	public AlertManager AlertManager;
	public string AlertKey = "Tuto_MovementPitch";
	
	#endregion Member Variables
	
	#region Monobehavior Functions
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnGUI()
	{
		// Testing stuff
		if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 3 * 2, 100, 40), "Send Alert"))
		{
			if(AlertManager)
				AlertManager.AlertKey(AlertKey, Global.WHITE_GRAY, 3);
		}
	}
	
	#endregion Monobehavior Functions
}
