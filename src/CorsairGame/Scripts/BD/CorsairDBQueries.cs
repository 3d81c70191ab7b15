/*
 * Declares the full set of game database operations, each as a virtual method whose base body
 * throws, so a backend subclass overrides the ones it supports and any call it does not override
 * fails at run time. The manager in this document holds one online and one offline instance of
 * this type and sends every request through whichever is active. Login, stats, XP, part purchases,
 * player ships and part editing all go through this contract. Coroutine-style loads return an
 * IEnumerator that the manager starts on its MonoBehaviour.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class CorsairDBQueries {

	
    /// <summary>
    /// Column positions within a player ship row, for subclasses to index with: USER_ID is 0, so
    /// SHIP_ID is 1, SHIP_NAME 2, SHIP_SPECIE 3 and FIRST_PART_ID 4.
    /// </summary>
    protected enum PlayerShipsColumn
	{
		USER_ID = 0, 
		SHIP_ID, 
		SHIP_NAME,
		SHIP_SPECIE,
		FIRST_PART_ID
	};
	
	/// <summary>
	/// The implementation sets _message and fills _userInfo. The caller reads _userInfo only when
	/// this returns true, using the UserInfo enum positions and then the stat values that follow
	/// them.
	/// </summary>
	public virtual bool LogUser(string _userName, string _password, ref string _message, ref string[] _userInfo){
		throw new System.Exception("Abstract class Exception, should use child class");
	}

    public virtual string LoadStats(int[] _partIDs)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}

	/// <summary>
	/// Returned as an IEnumerator so the caller can run it as a Unity coroutine instead of blocking
	/// the frame.
	/// </summary>
	public virtual IEnumerator LoadAllPartStats()
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	/// <summary>
	/// Also run as a coroutine. User ID 1 is requested for drone ships.
	/// </summary>
	public virtual IEnumerator RequestShipParts(int _userID){
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual string RetrievePartsFromDB(int _userDBID)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual string LoadPartData(int _shopID, string _db)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	
	public virtual bool ApplyPreferences()
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual bool SendEndGameStats(int _winState)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual string ReceiveXP(int _xpAmount)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}

	
	public virtual string BuyPart(int _partID, int _partMark)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual bool UpdatePlayerShips(string _allPlayerShips){
		
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	/// <summary>
	/// The mark flags are passed as strings, the same way part info is.
	/// </summary>
	public virtual bool SavePartModifications(string _partInfo, string _markYinExist, string _markYanExist, string _db)
	{
		throw new System.Exception("Abstract class Exception, should use child class");		
	}
	
	public virtual string RegisterUser(string _user, string _password, string _confirmPassword, string _lastName,
	                                   string _firstName, string _email)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	
	public virtual bool CreateNewPart(string _partInfo, string _unlockedMarks, string _db)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	
	public virtual bool AddPlayerShip(int _shipID, int[] _partsID, int[] _partsMark, string _shipName, int _shipSpecieID )
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}
	
	public virtual bool DeletePlayerShip(int _shipID)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}


	public virtual bool DeletePart(int _partID, string _db)
	{
		throw new System.Exception("Abstract class Exception, should use child class");
	}


}
