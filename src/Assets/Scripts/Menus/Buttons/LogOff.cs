using UnityEngine;

public class LogOff : MonoBehaviour
{      // Update is called once per frame
    void Update()
    {
    }	
	
	void OnClick () 
    {
		Global.LocalGameStatusManager.LogOff();
	}
		
}
