using UnityEngine;
using System.Collections.Generic;
using System;


public class TraitsManager : MonoBehaviour {
	
	
	private Ship 							m_ownerShip;
	private Dictionary<Trait.Condition.Type, 
						Trait.Condition>	m_conditionDict = new Dictionary<Trait.Condition.Type, Trait.Condition>();
	
	/// <summary>
	/// The index is the mode, so CurrentMode must cast to 0 or 1.
	/// </summary>
	private List<Trait>[]					m_generalTraits    = new List<Trait>[2];
	private List<Trait>[]					m_containedTraits  = new List<Trait>[2];
	
	
	void Awake(){
		
		m_generalTraits[0] = new List<Trait>();
		m_generalTraits[1] = new List<Trait>();
		
		m_containedTraits[0] = new List<Trait>();
		m_containedTraits[1] = new List<Trait>();
		
		m_ownerShip = GetComponent<Ship>();	
		
	}
	
	
	void Update () {
		
		//we check if the ship is not docked and its target object is not destroyed
		if(!m_ownerShip.Docked && !m_ownerShip.TargetObj.IsTargetDestroyed){
			
			// Conditions are refreshed before any trait is tested, so IsValidCondition reflects
			// the current target this frame.
			foreach(Trait.Condition condition in m_conditionDict.Values){
				//we check each registered condition
				condition.CheckCondition(m_ownerShip.TargetObj);					
				
			}
			
		
			
			// Only general traits are evaluated every frame; contained traits are evaluated only
			// through ActivateContainedProperties.
			CheckPropertiesActivation(m_generalTraits[(int)m_ownerShip.ShipStats.CurrentMode]);
			
		}
	}
	
	public void ActivateContainedProperties(int _mode)
	{			
		CheckPropertiesActivation(m_containedTraits[_mode]);
	}
	
	public void CheckPropertiesActivation(List<Trait> _traits)
	{
	
		bool test;
		bool andTest = false;
		
		for(int i = 0; i < _traits.Count; i++){
			
			andTest = (_traits[i].CombinationType == Trait.ConditionCombination.AND);
			
			// AND starts from true and OR from false, so a trait with no conditions is activated
			// under AND and deactivated under OR.
			test = andTest;
			
			for(int j = 0; j < _traits[i].Conditions.Count; j++){
				
				//depending on the type of combination we have, we do either an && or a || between conditions
				if(andTest)
				{
					// The lookup throws if this condition type was never registered through
					// AddTraits.
					test = test && m_conditionDict[_traits[i].Conditions[j]].IsValidCondition;
				} else {
					test = test || m_conditionDict[_traits[i].Conditions[j]].IsValidCondition;
				}
				
				// Stops at the first false for AND or the first true for OR, since the result can
				// no longer change.
				if(andTest && !test || !andTest && test){
					//if return false && andTest, we stop here				
					//if return true and we are for an or conditions, we stop here
					break;
				}
				
				
			}
				
			if(test){
				
				//if conditions are validated
				_traits[i].ActivateProperties(m_ownerShip.TargetObj);
				
			}else {
				
				//if conditions are not validated
				_traits[i].DeactivateProperties(m_ownerShip.TargetObj);
				
			}
			
		}
		
	}
	
	public void SwitchMode()
	{
		// This reads the current mode, so it must run before CurrentMode changes to the new mode.
		int _mode = (int) m_ownerShip.ShipStats.CurrentMode;
		//we deactivate traits corresponding to the mode we are switching from
		for(int i = 0; i < m_generalTraits[_mode].Count; i++){
			
			m_generalTraits[_mode][i].DeactivateProperties(m_ownerShip.TargetObj);
			
		}
		
		//we deactivate contained traits corresponding to the mode we are switching from
		for(int i = 0; i < m_containedTraits[_mode].Count; i++){
			
			m_containedTraits[_mode][i].DeactivateProperties(m_ownerShip.TargetObj);
			
		}
	}
	
	public void AddTraits(Trait[][] _traits)
	{
		Trait.Condition condition = null;
		Type type;
		//we go through all the traits
		for(int i = 0; i < _traits.Length; i++){
			// The outer index i is the mode, so more than two rows throws.
			for(int j = 0; j < _traits[i].Length; j++){
				
				{
					
					//we go through all the conditions
					foreach(Trait.Condition.Type condType in _traits[i][j].Conditions){
						
						//if the dictionary doesn't contain the type of condition, we add it
						if(!m_conditionDict.ContainsKey(condType)){
							//we instantiate the corresponding condition class
							type = Trait.Condition.GetConditionType(condType);
							// Each condition type gets one instance, shared by every trait that
							// lists it.
							condition = Activator.CreateInstance(type) as Trait.Condition;
							condition.ConditionType = condType;
							//we add the type of condition to the dictionary of our trait manager
							m_conditionDict.Add(condType, condition);
						}
														
					}
					
					if(!_traits[i][j].Conditions.Contains(Trait.Condition.Type.CONTAINED)){
						//we add the trait to the correct mode list
						m_generalTraits[i].Add(_traits[i][j]);
					}else{
						//we add the trait to the correct container mode list
						m_containedTraits[i].Add(_traits[i][j]);
					}
									
				}
				
								
			}
		}	
				
	}
	
	/// <summary>
	/// This returns the live dictionary, not a copy.
	/// </summary>
	public Dictionary<Trait.Condition.Type, Trait.Condition> ActiveConditions
	{
		get { return m_conditionDict; }
	}
			
	
}
