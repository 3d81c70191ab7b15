/*
 * Drives the in-flight HUD for the local player's current ship. Start finds the child widgets by
 * fixed hierarchy paths, plus the scene-wide "Alerts" and "GameChat" objects. Update waits until
 * ConnectedShipList.LocalPlayer has a current ship, binds it through InitHudDisplays, and rebinds
 * whenever that ship changes. Once bound, each frame it refreshes the purge light, the wing weapon
 * selection, the shield and boost bars, the status and damage-type icons, and the carrier
 * displays. The public methods forward aiming, focus target, alert and damage pulse requests to
 * the cached widgets.
 */
using UnityEngine;

public class HUD3D : MonoBehaviour {

	/// <summary>
	/// Null means no ship is bound yet; Update uses this to choose between refreshing and
	/// first-time binding.
	/// </summary>
	private Ship m_playerShip;

	public bool ShowRadar = false;

	/// <summary>
	/// Which of the two wing weapon slots (0 or 1) the HUD currently shows as selected; only
	/// UpdateSelectedWingWeapon changes it.
	/// </summary>
	private int m_selectedWingWeapon = 0;
	private WeaponDisplay[] m_secWeaponDisplay = new WeaponDisplay[2];

	private UIProgressBar m_shieldBar;
	private UIProgressBar m_boostBar;
	private UISprite m_purgeLight;
	/// <summary>
	/// Scale captured once in Start; each frame it is multiplied by the purge ratio, so the scaling
	/// never compounds across frames.
	/// </summary>
	private Vector3 m_purgeLightBaseScale;
	private CarrierDisplay m_allyCarrierDisplay;
	private CarrierDisplay m_enemyCarrierDisplay;
	private GameChat m_chat;
	private AimingArea m_aimingArea;
	private ForwardCursor m_damageCursor;

	/// <summary>
	/// Four damage-type slots indexed by DTypes position and ten status slots indexed by
	/// GetStatusOrderPosition; the sizes match the Icon1..IconN children looked up in Start.
	/// </summary>
	private StatusIcon[] m_damageTypeIcons = new StatusIcon[4];
	private StatusIcon[] m_statusIcons = new StatusIcon[10];

	private FocusTargetDisplay m_focusTargetDisplay;

	private AlertManager m_alerter;
	public Color AlertFriendlyColor = Color.green;
	public Color AlertEnemyColor = Color.red;
	public bool OculusHUD = false;

	// Use this for initialization
	void Start () {
		m_shieldBar = transform.Find("MiddlePanel/ShieldBar").GetComponent<UIProgressBar>();
		m_boostBar = transform.Find("MiddlePanel/EnergyBar").GetComponent<UIProgressBar>();
		m_secWeaponDisplay[0] = transform.Find("RightPanel/WingWeapon1").GetComponent<WeaponDisplay>();
		m_secWeaponDisplay[1] = transform.Find("RightPanel/WingWeapon2").GetComponent<WeaponDisplay>();
		m_purgeLight = transform.Find("MiddlePanel/PurgeZone/Icon").GetComponent<UISprite>();
		m_purgeLightBaseScale = m_purgeLight.transform.localScale;
		// One loop fills the ten status icons and, on its first four passes, the damage-type icons
		// too; child names are 1-based, so i = 0 finds "Icon1".
		for (int i = 0; i < m_statusIcons.Length; ++i){
			if(i < m_damageTypeIcons.Length){
				m_damageTypeIcons[i] = transform.Find("MiddlePanel/DamageTypes/Icon"+(i+1)).GetComponent<StatusIcon>();
			}
			m_statusIcons[i] = transform.Find("RightPanel/StatusEffects/Icon"+(i+1)).GetComponent<StatusIcon>();
		}
		m_allyCarrierDisplay = transform.Find("TopPanel/LeftSide").GetComponent<CarrierDisplay>();
		m_enemyCarrierDisplay = transform.Find("TopPanel/RightSide").GetComponent<CarrierDisplay>();

		// These two objects are found by name anywhere in the scene, not under this HUD's
		// transform.
		m_alerter = GameObject.Find("Alerts").GetComponent<AlertManager>();
		m_chat = GameObject.Find("GameChat").GetComponent<GameChat>();
		m_focusTargetDisplay = transform.Find("LeftPanel").GetComponent<FocusTargetDisplay>();
		m_aimingArea = transform.Find("LockingArea").GetComponent<AimingArea>();
		m_damageCursor = transform.Find("LockingArea/DamageCursor").GetComponent<ForwardCursor>();

	}

	/// <summary>
	/// Stores the ship and sets each bar's maximum, so the UpdateProgress calls made later in the
	/// frame scale against this ship's limits.
	/// </summary>
	private void InitHudDisplays(Ship _playerShip) {
		m_playerShip = _playerShip;

		m_shieldBar.SetMaxValue(_playerShip.TargetObj.MaxTargetHealth);
		m_boostBar.SetMaxValue(m_playerShip.ShipThrusters.MaxEnergy);
	}
	
	// Update is called once per frame
	void Update () {
		if (m_playerShip != null) {
			// If the local player has switched to another ship, rebind so the bars take that
			// ship's maxima.
			if(m_playerShip != ConnectedShipList.LocalPlayer.PlayerCurrentShip){
				InitHudDisplays(ConnectedShipList.LocalPlayer.PlayerCurrentShip);
			}
			if (m_purgeLight) {
				// For example, a ratio of 0.5 halves the base scale. A ratio of 0 gives a zero
				// vector, which is replaced by a fixed uniform 0.01 scale that does not depend on
				// the base.
				Vector3 newScale = m_purgeLightBaseScale * m_playerShip.CurrentPurgeRatio;
				if (newScale == Vector3.zero) {
					newScale = Vector3.one * 0.01f;
				}
				m_purgeLight.transform.localScale = newScale;
				if (m_playerShip.IsPurgeReady) {
					// The alpha doubles as a state flag: 1 marks the ready colour (light green)
					// and 0.5 marks the not-ready colour (white). Colours are reassigned only when
					// the state flips.
					if(m_purgeLight.color.a != 1) {
						Color newColor = new Color(0.654902f, 1, 0.69803923f); newColor.a = 1;
						m_purgeLight.color = newColor;
					}
				}
				if (!m_playerShip.IsPurgeReady) {
					if(m_purgeLight.color.a != .5f) {
						Color newColor = Color.white; newColor.a = .5f;
						m_purgeLight.color = newColor;
					}
				}
			}
			// With two wing weapons, a mismatch between the selected slot's weapon and the ship's
			// current weapon means the other slot is now active, so the selection toggles.
			if (m_playerShip.WingWeapons[m_selectedWingWeapon] != m_playerShip.CurrentWingWeapon) {
				UpdateSelectedWingWeapon();
			}
			UpdateHUDBars();
			UpdateStatusIcons();
			UpdateDamageTypeIcons();
			UpdateCarrierPanel();
		} else if(ConnectedShipList.LocalPlayer != null
		          && ConnectedShipList.LocalPlayer.PlayerCurrentShip != null) {
			InitHudDisplays(ConnectedShipList.LocalPlayer.PlayerCurrentShip);
		}
	}
	
	/// <summary>
	/// EnoughEnergy works as a one-shot signal: when it is false, the missing-energy bar is shown
	/// once and the flag is set back to true. The boost bar receives a lerp fraction, while the
	/// shield bar receives raw health and its maximum.
	/// </summary>
	private void UpdateHUDBars() {
		if (m_playerShip.ShipThrusters) {
			if(!m_playerShip.ShipThrusters.EnoughEnergy){
				m_boostBar.ShowMissingBar(m_playerShip.ShipThrusters.GetMissingEnergyLerp());
				m_playerShip.ShipThrusters.EnoughEnergy = true;
			}
			m_boostBar.UpdateProgress(m_playerShip.ShipThrusters.GetBoostLerp());
		}
		float targetMaxHealth = m_playerShip.TargetObj.MaxTargetHealth;
		m_shieldBar.UpdateProgress(m_playerShip.TargetObj.TargetHealth, targetMaxHealth);
	}

	/// <summary>
	/// Only statuses with time left are shown, each in the slot given by GetStatusOrderPosition; -1
	/// means the status has no slot. A set Refreshed flag is consumed and restarts the icon,
	/// otherwise the icon keeps counting.
	/// </summary>
	private void UpdateStatusIcons() {
		if (m_playerShip.TargetObj.Statuses != null) {
			foreach (StatusEffect status in m_playerShip.TargetObj.Statuses) {
				if (status.TotalTime > 0) {
					int statusPosition = m_playerShip.TargetObj.GetStatusOrderPosition(status.StatusType);
					if (statusPosition != -1) {
						if (status.Refreshed) {
							status.Refreshed = false;
							m_statusIcons[statusPosition].ChangeTexture(status.Icon);
							m_statusIcons[statusPosition].StartIcon(status.TotalTime, status.TotalIntensity);
						} else {
							m_statusIcons[statusPosition].ChangeTexture(status.Icon);
							m_statusIcons[statusPosition].UpdateIcon(status.TotalTime, status.TotalIntensity);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// DTypes entry i drives icon slot i, and four slots exist. On a refresh the icon restarts
	/// without a texture change; the texture is set on later frames in the other branch. Intensity
	/// is always passed as 0.
	/// </summary>
	private void UpdateDamageTypeIcons() {
		if (m_playerShip.TargetObj.DTypes != null) {
			for (int i = 0; i < m_playerShip.TargetObj.DTypes.Length; ++i) {
				if (m_playerShip.TargetObj.DTypes[i] != null && m_playerShip.TargetObj.DTypes[i].Timer > 0) {
					if (m_playerShip.TargetObj.DTypes[i].Refreshed) {
						m_playerShip.TargetObj.DTypes[i].Refreshed = false;
						m_damageTypeIcons[i].StartIcon(m_playerShip.TargetObj.DTypes[i].Timer, 0);
					} else {
						m_damageTypeIcons[i].ChangeTexture(
							DamageTypeManager.GetDamageType((int)m_playerShip.TargetObj.DTypes[i].Type.Type).GetTexture()
						);
						m_damageTypeIcons[i].UpdateIcon(m_playerShip.TargetObj.DTypes[i].Timer, 0);
					}
				}
			}
		}
	}

	/// <summary>
	/// Each display keeps asking ConnectedShipList every frame while its carrier is null, and stops
	/// once a carrier is found. The player's TargetID decides which side counts as ally.
	/// </summary>
	private void UpdateCarrierPanel() {
		if (m_allyCarrierDisplay && m_allyCarrierDisplay.ReferencedCarrier == null) {
			m_allyCarrierDisplay.ReferencedCarrier = ConnectedShipList.GetAllyCarrier(m_playerShip.TargetObj.TargetID);
		}
		if (m_enemyCarrierDisplay && m_enemyCarrierDisplay.ReferencedCarrier == null) {
			m_enemyCarrierDisplay.ReferencedCarrier = ConnectedShipList.GetEnemyCarrier(m_playerShip.TargetObj.TargetID);
		}
	}

	/// <summary>
	/// Flips the index between 0 and 1 and passes it to both weapon displays so they agree on the
	/// selection.
	/// </summary>
	private void UpdateSelectedWingWeapon() {
		m_selectedWingWeapon = (m_selectedWingWeapon == 0) ? 1 : 0;

		for (int i = 0; i < m_secWeaponDisplay.Length; ++i) {
			m_secWeaponDisplay[i].SwitchWeapon(m_selectedWingWeapon);
		}			
	}

	public void ChangeAimingAreaZoneSize(float _ratio) {
		m_aimingArea.UpdateAimingZoneSize(_ratio);
	}

	public void ChangeFocusTargetDisplay(TargetableObject _to) {
		m_focusTargetDisplay.ChangeFocusTarget(_to);
	}

	/// <summary>
	/// Does nothing before the game starts. Otherwise it colours the alert by allegiance and copies
	/// the text to chat, logging a warning if no chat was found.
	/// </summary>
	public void Alert(string _alert, bool _friendly) {
		if (Global.GameStarted) {
			m_alerter.Alert(_alert, _friendly ? AlertFriendlyColor : AlertEnemyColor);
			if (m_chat) {
				m_chat.SendOfflineMessage(_alert, _friendly);
			} else {
				Debug.LogWarning("Could not find game chat");
			}
		}
	}

	/// <summary>
	/// Same flow as the allegiance overload, but with a caller-chosen colour and lifespan; the chat
	/// copy carries no allegiance.
	/// </summary>
	public void Alert(string _alert, Color _color, float _lifespan = 0) {
		if (Global.GameStarted) {
			m_alerter.Alert(_alert, _color, _lifespan);
			if (m_chat) {
				m_chat.SendOfflineMessage(_alert);
			} else {
				Debug.LogWarning("Could not find game chat");
			}
		}
	}

	/// <summary>
	/// Keyed alerts go only to the alert manager, in the fixed Global.WHITE_GRAY colour, and are
	/// not copied to chat.
	/// </summary>
	public void AlertKey(string _alertKey, float _lifespan = 0) {
		if (Global.GameStarted) {
			m_alerter.AlertKey(_alertKey, Global.WHITE_GRAY, _lifespan);
		}
	}

	public void DamagePulse() {
		m_damageCursor.Pulse();
	}

	public GameChat GamePlayChat
	{
		get { return m_chat; }
	}

	public AimingArea AimingArea{
		get{ return m_aimingArea; }
	}

	public FocusTargetDisplay FocusTargetDisplay {
		get { return m_focusTargetDisplay; }
	}
}
