using UnityEngine;
using System.Collections.Generic;

public class TargetingDisplay : MonoBehaviour {
	
	public Ship PlayerShip;
	
	//index 0: primary weapon as ShipMount
	//index 1: wing weapon 1 as ShipMount
	//index 2: wing weapon 2 as ShipMount
	//index 3: add on as ShipMount
	//index 4: unused, always null
	ShipMount[] m_playerTargetingDevices;
	
	//index 0: primary weapon crosshairs
	//index 1: wing weapon 1 crosshairs
	//index 2: wing weapon 2 crosshairs
	//index 3: addon crosshairs
	//index 4: no crosshairs
	LockingCrosshair[][] m_weaponsSights;
	
	private bool[] m_crossHairsHaveBeenInitialized;
	
	private bool m_localPlayerTargetingDevicesRetrieved;
	
	//index 0: primary weapon index in m_playerTargetingDevices
	//index 1: wing weapon 1 index in m_playerTargetingDevices
	//index 2: wing weapon 2 index in m_playerTargetingDevices
	//index 3: addon weapon index in m_playerTargetingDevices
	private List<int> m_indexesToUpdate = new List<int>();
	private List<int> m_weaponIndexes   = new List<int>();
	
	void Awake(){
		
		m_playerTargetingDevices 	        = new ShipMount[5];
		m_weaponsSights 			        = new LockingCrosshair[5][];
		m_crossHairsHaveBeenInitialized     = new bool[5];
		
	}
	void Start(){
		
		
	}
	
	public void InitTargetingDisplay()
	{
		//we grab the corresponding ship component for the sights of the targeting display
		RetrieveTargetingDevices();
		
		for(int i = 0; i < m_indexesToUpdate.Count; i++){
			
			RetrieveSights(i);			
		
		}
				
	}
	
	protected List<LockingCrosshair> InitCrossHairs(ShipMount _weapon){
		
		List<LockingCrosshair> sights = new List<LockingCrosshair>(_weapon.WLS.GreaterMaxTargets);
		
		if(_weapon.AimingCrossHairPrefab)
		{
			//Create Gameobject to hold crosshairs
			GameObject crosshairContainer = GameObject.Find("Ship" + _weapon.WLS.OwnerTargetID + "'s Crosshairs");
			if(!crosshairContainer) 
			{
				crosshairContainer = new GameObject("Ship" + _weapon.WLS.OwnerTargetID + "'s Crosshairs");
				crosshairContainer.transform.parent = Global.HudCamera.CrosshairsHolder;
				crosshairContainer.transform.ResetLocal();
			}
			
			for(int i = 0; i < sights.Capacity; i++){
				
				LockingCrosshair _sight = ((Transform) Instantiate(_weapon.AimingCrossHairPrefab.transform, Vector3.zero, Quaternion.identity)).GetComponent<LockingCrosshair>();		
				LockingCrosshair script = _sight.GetComponent<LockingCrosshair>();
				if(script)
				{
					script.SetLockingSystem(_weapon.WLS, i);
					script.IsWingCrosshair = _weapon.DeviceType == ShipMount.DeviceKind.SECONDARY_WEAPON;
				}
				
				_sight.gameObject.name = _weapon.Name + " Crosshair #" + (i + 1);
				Vector3 originScale = _sight.transform.localScale;
				_sight.transform.parent = crosshairContainer.transform;
				_sight.transform.localScale = originScale;
				sights.Add(_sight);
				
				sights[i].gameObject.SetActive(false);
			
			}
		}

		return sights;
	}
	
	protected void RetrieveTargetingDevices()
	{
		//tests if we have the initial array of targets from the server
		if(PlayerShip.GetWeaponInitialized){

			//Construct private array based on the owner ships available mounts
			//The array index must be in this order
			
			//we test for each component as we populate the weapons array
			if(PlayerShip.PrimaryWeapon != null){
				m_playerTargetingDevices[0] 	= PlayerShip.PrimaryWeapon;
				m_weaponsSights[0] 				= new LockingCrosshair[PlayerShip.PrimaryWeapon.WLS.GreaterMaxTargets];
				m_indexesToUpdate.Add(0);
				m_weaponIndexes.Add(0);
			}
			
			if(PlayerShip.WingWeapons[0] != null){
				m_playerTargetingDevices[1] 	= PlayerShip.WingWeapons[0];
				m_weaponsSights[1] 				= new LockingCrosshair[PlayerShip.WingWeapons[0].WLS.GreaterMaxTargets];
				m_indexesToUpdate.Add(1);
				m_weaponIndexes.Add(1);
			}
			
			if(PlayerShip.WingWeapons[1] != null){
				m_playerTargetingDevices[2] 	= PlayerShip.WingWeapons[1];
				m_weaponsSights[2] 				= new LockingCrosshair[PlayerShip.WingWeapons[1].WLS.GreaterMaxTargets];
				m_indexesToUpdate.Add(2);
				m_weaponIndexes.Add(2);
			}

			if(PlayerShip.AddOnAbility != null){
				m_playerTargetingDevices[3] 	= PlayerShip.AddOnAbility;
				m_weaponsSights[3] 				= new LockingCrosshair[PlayerShip.AddOnAbility.WLS.GreaterMaxTargets];
				m_indexesToUpdate.Add(3);	
			}
			
			m_playerTargetingDevices[4] = null;
			m_weaponsSights[4] = null;
			
			m_localPlayerTargetingDevicesRetrieved = true;
			
		}
		
	}
	
	protected void RetrieveSights(int _index)
	{
		//we grab the corresponding ship component for the random lock image of the targeting display
		if(m_playerTargetingDevices[m_indexesToUpdate[_index]].WLS && m_playerTargetingDevices[m_indexesToUpdate[_index]].OwnerTargetObj){
					
			m_weaponsSights[m_indexesToUpdate[_index]] = this.InitCrossHairs(m_playerTargetingDevices[m_indexesToUpdate[_index]]).ToArray();				
			
			//for some reason the targeting device at _index index has not been retrieved. Removing it
			//from the list of values to update.
			
			if(m_weaponsSights[m_indexesToUpdate[_index]] == null){
				m_indexesToUpdate.RemoveAt(_index);
			}
			
			if(m_weaponsSights[m_indexesToUpdate[_index]].Length > 0){		
				m_crossHairsHaveBeenInitialized[m_indexesToUpdate[_index]] = true;
			}
			
		}
	}
	
	void Update(){
	
		//The array with the values we have to update
		for(int i = 0; i < m_indexesToUpdate.Count; i++){	
			
			//we do a test to know if we have already initialized targeting devices
			if(m_crossHairsHaveBeenInitialized[m_indexesToUpdate[i]]){
				
				//We test again for secureness. Unity sometimes behaves in unpredictable ways when
				//being closed, and the targeting device may already be destroyed.
				if(m_playerTargetingDevices[m_indexesToUpdate[i]] != null){
					UpdateSights(m_playerTargetingDevices[m_indexesToUpdate[i]].WLS, m_weaponsSights[m_indexesToUpdate[i]]);
				}
								
			}else {
				
				//If sight crosshairs have not been initialized we retrieve them
				RetrieveSights(i);
			} 
			
		}
		
		if(!m_localPlayerTargetingDevicesRetrieved){			
			RetrieveTargetingDevices();			
		}
			
	}
	
	private void UpdateSights(WeaponLockingSystem _WLS, LockingCrosshair[] _sights){

		TargetWeaponLockElement[] target_array = _WLS.LockedTargets;
		
		for(int i = 0; i < _sights.Length; i++){	
			
			//the locked target exists, is not null, and is not the local player's own ship
			if(i < target_array.Length && target_array[i] != null && target_array[i].Target != null && target_array[i].Target != ConnectedShipList.LocalPlayer.PlayerCurrentShip.TargetObj){
								
				//we display the crosshair and lock
				_sights[i].gameObject.SetActive(true);		
					
					//if out of screen, the locking crosshair localPosition related to the hudCamera will have the 
					//value of the off screen indicator instead. That way, the crosshair will be
					//at the same place as the arrow.
					if(!target_array[i].Target.OutOfBounds){
						
						_sights[i].transform.localPosition = target_array[i].CoordsOnScreen;
						
					} else if(target_array[i].Target.GuiOffScreenIndicator && target_array[i].Target.GuiOffScreenIndicator.IsActive) {
						
						_sights[i].transform.localPosition = target_array[i].Target.GuiOffScreenIndicator.transform.position;
						
					}else {
						
						//no on screen position and no active off screen indicator, we hide the sprite.
						
						_sights[i].gameObject.SetActive(false);	
				}	
						
				
			//else it doesn't exists so we hide it
			} else {
				_sights[i].gameObject.SetActive(false);	
			}
						
		}
			
		
	}
	
	public void DeactivateTargetingDisplay(){
		
		//we parse the crosshairs of each weapon.
		for(int i = 0; i < m_weaponsSights.Length; i++)
		{
			//if the weapon is initialized
			if(m_weaponsSights[i] != null){
				//we parse the crosshairs of the array
		    	for(int a = 0; a < m_weaponsSights[i].Length; a++){
					//and disable it
					m_weaponsSights[i][a].gameObject.SetActive(false);
				}
			}
		}
		
		this.enabled = false;
		
	}
	
}
