/*
 * Beam generator tool that adds active and recharge times plus an editor foldout flag.
 */
using UnityEngine;

public class ShortTimeBeamGenTool : BeamGenTool
{
    public float ActiveTime;
    public float RechargeTime;


    public bool STBParamsFoldOut = true;

    public ShortTimeBeamGenTool()
    {
    }
}
