/*
 * Shield generator part that keeps m_shield in step with the owner ship's TargetObj.TargetHealth.
 * Only the master client writes that health: it sets it full in LateInit, regenerates it while
 * docked and clamps it at the maximum. Each frame the part also fades the alpha of three shield
 * renderers, flashes them brighter when health drops, and alerts the local player when shields
 * fall below a third. This work runs only after InitPart has found all three shield transforms and
 * an ally carrier is known. Until the carrier is found, Update retries the lookup every frame.
 */
using UnityEngine;

public class Shield : ShipPart
{
	#region Private variables
	float m_shield = 0;

	float m_alphaMinMaxLerp = 0;
	float m_alphaDownUpSpeed;
	float m_alphaDownUpLerp = 0;
	float m_lastShieldPower = 0;
	private float m_updateDamageAlphaTimer = 0;

	private bool m_shieldsHaveBeenRetrieved;

	private ShipCamera m_ownerCamera;
	private Carrier m_allyCarrier;

	/// <summary>
	/// Holds the body shield and then the two wing shields. UpdateAlpha reads all three without
	/// null checks, so it relies on RetrieveShields having succeeded.
	/// </summary>
	private Transform[] m_shields = new Transform[3];

	private Color m_startColor = Color.black;
	/// <summary>
	/// -999 means armed, a positive value is seconds left after an alert, and 0 means waiting for
	/// shields to reach 33% again before rearming. Starting at -1, it becomes 0 on the first frame
	/// and arms only once shields are at or above 33%, so a ship that starts low gets no alert.
	/// </summary>
	private float m_shieldAlert = -1;
	#endregion
	#region Public variables
	public float LastShipAliveBonus = 2;
	
	private float m_regenBonus = 1;
	#endregion
	#region Editable variables
	public Vector2 MinMaxAlpha = new Vector2(0.05f, 0.4f);
	public Vector2 DownUpSpeed = new Vector2(-1f, 5f);
	public float DownSpeed =2f;
	
	public Color ShieldsColor = Color.green;
	#endregion

	// Use this for initialization
	void Start () {
		base.Start();
	}

	public override void InitPart (Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
	{
		base.InitPart (_owner, _ownerStats, _mark, _partNature, _playerID);
		RetrieveShields();
	}
	
	protected override void LateInit ()
	{
		base.LateInit();
		
		m_ownerCamera = Global.MainCamera;
		
		// Set default value for shield
		m_shield = MaxShieldPower;
		
		// Only the master client seeds the health, but every client sets the maximum.
		if(PhotonNetwork.isMasterClient) {
			m_ownerShip.TargetObj.TargetHealth = m_shield;
		}
		
		m_ownerShip.TargetObj.MaxTargetHealth = MaxShieldPower;
	}

	public void RetrieveAllyCarrier() {
		m_allyCarrier = ConnectedShipList.GetAllyCarrier(m_ownerShip.TargetObj.TargetID);
	}
	
	void RetrieveShields() {
		m_shields[0] = m_ownerShip.ShipHull.BodyShield;
		m_shields[1] = m_ownerShip.ShipWings.Wing1Shield;
		m_shields[2] = m_ownerShip.ShipWings.Wing2Shield;
		
		var hasBeenRetrieved = true;
		for(int i=0; i<m_shields.Length; i++) {
			if(m_shields[i]) {
				m_shields[i].renderer.material.SetColor("_Color", ShieldsColor);
			}
			else {
				hasBeenRetrieved = false;
			}
		}
		
		if(hasBeenRetrieved)
			m_shieldsHaveBeenRetrieved = true;
		else
			Debug.LogError("Could not retreive shields from wings and/or body. Those may have encountered and error while instantiating");
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
		
		// If ship is active and alive
		if(m_shieldsHaveBeenRetrieved && !m_ownerShip.TargetObj.IsTargetDestroyed && m_allyCarrier) {
			m_updateDamageAlphaTimer += Time.deltaTime;

			if(PhotonNetwork.isMasterClient) {
				if(m_ownerShip.Docked && m_shield < MaxShieldPower) {
					// 0.01667 is about 1/60. A regen rate of 60 therefore adds about 1 point per
					// second. ShieldRegenRate reads m_allyCarrier, which the surrounding condition
					// has checked.
					m_ownerShip.TargetObj.TargetHealth += ShieldRegenRate * Time.deltaTime * 0.01667f;
				}
				else if(m_shield > MaxShieldPower) {
					m_ownerShip.TargetObj.TargetHealth = MaxShieldPower;
				}
			}

			if(IsLocalPlayer) {
				if(m_shieldAlert > 0) {
					m_shieldAlert -= Time.deltaTime;
				}
				else if(m_shieldAlert != -999) {
					m_shieldAlert = 0;
				}

				if(m_shield < MaxShieldPower * 0.33f) {
					if(m_shieldAlert == -999) {
						m_shieldAlert = 5;
						Global.HudCamera.Hud.Alert("Shields under 33%", false);
					}
				}
				else if(m_shieldAlert == 0)
					m_shieldAlert = -999;
			}
			
			// While this branch runs, m_shield follows TargetHealth, so a value written through
			// ShieldPower is replaced on the next frame.
			if(m_shield != m_ownerShip.TargetObj.TargetHealth)
				m_shield = m_ownerShip.TargetObj.TargetHealth;
			
			// Limit refreshing for damage
			if(m_updateDamageAlphaTimer > 0.2f) {
				m_updateDamageAlphaTimer = 0;
				if(m_shield < m_lastShieldPower)
					DamageShieldAlpha(m_lastShieldPower - m_shield);

				m_lastShieldPower = m_shield;
			}
			
			UpdateAlpha();
		}
		else if(m_shieldsHaveBeenRetrieved && !m_allyCarrier) {
			RetrieveAllyCarrier();
		}
	}
	
	// Update the shield's alpha according to the Min-Max and up-down values
	void UpdateAlpha() {
		// Retreive color from first shield
		if(m_startColor == Color.black) {
			m_startColor = m_shields[0].renderer.material.GetColor("_Color");
		}
		
		// m_alphaDownUpLerp decays at DownSpeed per second and picks a speed between DownUpSpeed.x
		// and DownUpSpeed.y. That speed moves m_alphaMinMaxLerp, which in turn picks the alpha.
		// With the defaults, a value of 0 gives speed -1, fading toward 0.05, and a value of 1
		// gives speed 5, rising toward 0.4.
		m_alphaDownUpLerp -= DownSpeed * Time.deltaTime;
		m_alphaDownUpLerp = Mathf.Clamp(m_alphaDownUpLerp, 0, 1f);
		m_alphaDownUpSpeed = Mathf.Lerp(DownUpSpeed.x, DownUpSpeed.y, m_alphaDownUpLerp);
		
		m_alphaMinMaxLerp += m_alphaDownUpSpeed * Time.deltaTime;
		
		m_alphaMinMaxLerp = Mathf.Clamp(m_alphaMinMaxLerp, 0, 1f);
		
		var newAlpha = Mathf.Lerp(MinMaxAlpha.x, MinMaxAlpha.y, m_alphaMinMaxLerp);
		
		for(int i=0; i<m_shields.Length; i++)
			m_shields[i].renderer.material.SetColor("_Color", new Color(m_startColor.r, m_startColor.g, m_startColor.b, newAlpha));
	}
	
	void DamageShieldAlpha(float _damage) {
		if (m_ownerCamera && m_ownerShip.IsLocalPlayer) {
			m_ownerCamera.Hit(_damage);
		}
		
		// The flash strength is 5% of the damage with a floor of 0.3. Damage of 20 gives 1.0 and
		// damage of 4 gives 0.3. UpdateAlpha later clamps the sum to 1.
		float alphaLerpDamage = _damage * 0.05f;
		if(alphaLerpDamage < 0.3f)
			alphaLerpDamage = 0.3f; 
		

		if (m_alphaDownUpLerp < 10) {
			m_alphaDownUpLerp += alphaLerpDamage;
		}
	}
	#region Public
	/// <summary>
	/// This only takes effect when RetrieveShields next runs, because UpdateAlpha reuses the
	/// captured m_startColor.
	/// </summary>
	public void SetShieldColor(Color _color) {
		ShieldsColor = _color;
	}
	
	/// <summary>
	/// From now on, ShieldRegenRate is multiplied by LastShipAliveBonus (2 by default), and nothing
	/// here resets it.
	/// </summary>
	public void ActivateLastShipAliveBonus() {
		m_regenBonus = LastShipAliveBonus;
	}
	#endregion

	#region RPC
	[RPC]
	void SetPlayerShield(PhotonPlayer _player, int _playerID, int _shipID, int _mark) {		
		name = "Shield "+_playerID;
		m_nature = PartTypeIDs.SHIELD_GENERATOR;
		SetPlayerPart(_player, _playerID, _shipID, _mark);
	}
	#endregion
	
	#region Properties
	public float ShieldPower {
		get {
			return m_shield;
		}
		set {
			m_shield = value;
		}
	}
	
	public float ShieldRegenRate {
		get {
			return OwnerStats.ShieldRechargeRate * m_allyCarrier.GunshipRegenRatio * m_regenBonus;
		}
	}
	
	public float MaxShieldPower {
		get {
			return OwnerStats.Shield;
		}
	}
	#endregion
}
