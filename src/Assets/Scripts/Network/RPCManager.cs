/*
 * Sends shared match state from the master client to all clients by Photon RPC: target health
 * every half second and a one-time game-started notice. Voice commands from any client are also
 * relayed to all. Each health send packs the changed targets into one string, and every client,
 * the master included, unpacks it and routes each entry to its TargetableObject.
 */
using UnityEngine;

public class RPCManager : Photon.MonoBehaviour
{
	private const float HEALTH_QUICK_TIME = 0.4f;
	private const float HEALTH_SEND_TIME = 0.5f;
	private float m_healthSendTimer = 0.0f;
	private TargetableObject[] m_targetObjs;
	private string m_healthSendString;

	private bool m_gameWasStarted = false;

	private void Start(){
		Global.RPCManager = this;
	}

	/// <summary>
	/// m_gameWasStarted makes the start notice go out once, and ResetGameStarted clears it so a
	/// later start is announced again.
	/// </summary>
	private void Update(){
		if(Global.GameStarted && PhotonNetwork.isMasterClient){
			UpdateHealth();

			if (!m_gameWasStarted){
				m_gameWasStarted = true;
				photonView.RPC("SendGameStarted", PhotonTargets.All, Global.GameStarted);
			}
		}
	}

	private void UpdateHealth(){
		m_healthSendTimer += Time.deltaTime;
		if(m_healthSendTimer >= HEALTH_SEND_TIME && ConnectedShipList.TargetObjDictionary.Count > 0){
			// Subtracting instead of zeroing keeps the overshoot, so a timer at 0.53 continues
			// from 0.03.
			m_healthSendTimer -= HEALTH_SEND_TIME;
			
			// The buffer only grows and is reused between sends.
			if(m_targetObjs == null || m_targetObjs.Length < ConnectedShipList.TargetObjDictionary.Count){
				m_targetObjs = new TargetableObject[ConnectedShipList.TargetObjDictionary.Count];
			}
			m_healthSendString = string.Empty;
			ConnectedShipList.TargetObjDictionary.Values.CopyTo(m_targetObjs,0);
			 
			int targetCount = ConnectedShipList.TargetObjDictionary.Count;
			for(int i = 0; i < targetCount; i ++){
				if(m_targetObjs[i].HealthSuppliesChanged){
					m_healthSendString += m_targetObjs[i].SendHealthString();
					// The separator depends on the index, not on whether any later target changed,
					// so the string can hold empty entries, which SendHealth skips.
					if(i < targetCount - 1) m_healthSendString += ";";		
				}
			}

			if(m_healthSendString != string.Empty)
				photonView.RPC("SendHealth", PhotonTargets.All, m_healthSendString);
		}
	}

	public void ResetGameStarted(){
		SendGameStarted(false);
	}

	public void SendVoiceCommand(string _sender, string _message, int _teamID){
		photonView.RPC("VoiceCommand", PhotonTargets.All, _sender, _message, _teamID);
	}

	[RPC]
	protected virtual void SendHealth(string _healthString){
		if(_healthString == string.Empty) return;

		string[] targetObjsHealth = _healthString.Split(";".ToCharArray());

		for(int i = 0; i < targetObjsHealth.Length; i ++){
			if(targetObjsHealth[i] != string.Empty){
				string[] infos = targetObjsHealth[i].Split("|".ToCharArray());
				// Before '|' comes a comma list of target ID, a float health value and three 0/1
				// flags. After '|' comes a comma list that is passed on unparsed.
				string[] info0 = infos[0].Split(',');
				string[] info1 = infos[1].Split(',');

				TargetableObject targetObj = ConnectedShipList.GetTargetableObjectFromID(int.Parse(info0[0]));
				if(targetObj){
					targetObj.SendHealth(float.Parse(info0[1]), int.Parse(info0[2]) == 1, int.Parse(info0[3]) == 1, int.Parse(info0[4]) == 1, info1);
				}
			}
		}
	}

	[RPC]
	protected void SendGameStarted(bool _gameStarted){
		if(_gameStarted)
			Debug.Log("Game started");
		m_gameWasStarted = Global.GameStarted = _gameStarted;
		Global.Loading.Hide();
		Debug.Log("HideLoading");
	}

	[RPC]
	protected void VoiceCommand(string _sender, string _message, int _teamID){
		VoiceCommandManager.Instance.ReceiveCommand(_sender, _message, _teamID);
	}

	/// <summary>
	/// Brings the next send forward: a timer below 0.4 is raised to 0.4, so the send happens within
	/// about 0.1 seconds.
	/// </summary>
	public void HealthQuickTime(){
		if(m_healthSendTimer < HEALTH_QUICK_TIME) 
			m_healthSendTimer = HEALTH_QUICK_TIME;
	}
}
