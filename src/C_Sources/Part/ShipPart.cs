/*
 * Ship-specific part. After the base InitPart it caches the owner's Ship, and its LateInit marks
 * the part initialised, which turns on the mode sync in Part.Update.
 */
using UnityEngine;

public class ShipPart : Part
{
    //-------------
	// Class variables
	//-------------
    protected Ship m_ownerShip;

	//-------------
	// Methods
	//-------------
    #region Init and Updates

    public override void InitPart(Transform _owner, StatsModifier _ownerStats, int _mark, int _partNature, int _playerID)
    {
        base.InitPart(_owner, _ownerStats, _mark, _partNature, _playerID);

        m_ownerShip = Owner.GetComponent<Ship>();
    }
    
    
    protected override void LateInit()
    {
        base.LateInit();
        m_partInitialized = true;
    }


    // Find the holder Name from a species prefab
    public static string FindHolderName(Transform _model, string _holderName)
    {
        string s = null;
		if (_model == null)
		{
			Debug.Log (_holderName);
		}
        // Returns the full name of the first direct child, in child order, whose name contains
        // _holderName, or an empty string when none matches.
        for (int i = 0; i < _model.GetChildCount(); ++i)
        {
            s = _model.GetChild(i).name;
            if (s.Contains(_holderName))
            {
                return s;
            }
        }

        return string.Empty;
    }

    #endregion
}
