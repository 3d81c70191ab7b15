/*
 * Carrier part that registers with its owner in the support power source slot on non-master
 * clients. When destroyed, it tells the carrier to use a reduced gunship shield regen ratio.
 */
using UnityEngine;

public class SupportPowerSource : CarrierPart
{
    //----------------
    /* Serialized variables */
    //----------------
    public float        ReducedGunshipShieldRegenRatio = .75f;

    
    
    public SupportPowerSource ()
    {
    }
    
    
    #region Init and Updates
    
    private void Start ()
    {
        Description = "Docked enemies' repair rate is reduced by 25%.";
        
        base.Start();
    }
    
    
    override protected void InitCarrierPart ()
    {
        base.InitCarrierPart();
        
        if (m_carrierOwner != null && TargetObj.TargetID != -1 && PhotonNetwork.isNonMasterClientInRoom)
            m_carrierOwner.SetPart(this, (int)Carrier.CarrierPartID.SUPPORT_POWERSOURCE);
    }
    
    
    private void Update ()
    {
        base.Update();
    }
    
    #endregion
    
    
    #region Handlers

    //-----------------
    /// <summary>
    /// Called when the part health is < 0
    /// </summary>
    //-----------------
    override protected void PartDestroyed ()
    {
        base.PartDestroyed();
        
        // Runs after the base destruction handling and passes the configured ratio straight to the
        // carrier.
        m_carrierOwner.UpdateGunshipShieldRegenRatio(ReducedGunshipShieldRegenRatio);
    }
    
    
    #endregion
}
