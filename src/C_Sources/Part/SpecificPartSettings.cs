/*
 * Empty base component for per-part settings such as DecoyLauncherSettings; it adds no behaviour.
 */
using UnityEngine;

public class SpecificPartSettings : MonoBehaviour
{
    //-------------
    // Methods
    //-------------
    #region Init and Updates

    private void Start ()
    {

    }


    private void Update ()
    {

    }


    #endregion
}
