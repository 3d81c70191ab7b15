/*
 * Carrier part that registers with its owning carrier in the shield generator slot. When
 * destroyed, it hides the carrier's core access shields holder, asks the carrier to damage all
 * parts by 0.1, and raises a HUD alert.
 */
using UnityEngine;

public class ShieldGenerator : CarrierPart
{
    public ShieldGenerator ()
    {
    }
    
    
    private void Start ()
    {
        Description = "Remove the Carrier's forcefields, other parts lose 10% of their shield.";
        
        base.Start();
    }
    
    
    override protected void InitCarrierPart ()
    {
        base.InitCarrierPart();
        
        // Registration needs an owner, an assigned target ID (not -1), and a non-master client in
        // a room.
        if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
            m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.SHIELD_GENERATOR);
    }
    
    
    private void Update ()
    {
        base.Update();
    }
    
    
    //-----------------
    /// <summary>
    /// Called when the part health is < 0
    /// </summary>
    //-----------------
    override protected void PartDestroyed ()
    {
        base.PartDestroyed();
        // Remove carrier's forcefields
        CarrierOwner.CoreAccessShieldsHolder.SetActive(false);
        // Lose 10% of parts shield
        CarrierOwner.DamageAllPartsPercent(.1f);
        // Alert the players
        bool isFriendly = (ConnectedShipList.LocalPlayer.TeamID == TargetObj.ServerTeam) ? false : true;
        string report = isFriendly ? "We have access to their core!" : "Enemies have now access to the core!";
        Global.HudCamera.Hud.Alert(report, isFriendly);
    }
}
