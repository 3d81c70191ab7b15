/*
 * Holds a ship's name, species ID, a 13-slot array of part ID and mark pairs, a database sync
 * flag, and an ID that only SetShipID changes.
 */
using UnityEngine;

public class ShipInfo {
  private int m_shipID;

  public string Name;
  public PartID_Mark[] Parts = new PartID_Mark[13];
  public int SpecieID;


  public bool SynchedWithDB;

  public int ShipID { get { return m_shipID; } }

  public void SetShipID(int _shipID) {
    this.m_shipID = _shipID;
  }


  public struct PartID_Mark {
    public int ID;
    public int Mark;
  }
}
