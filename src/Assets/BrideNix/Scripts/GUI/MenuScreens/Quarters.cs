/*
 * Each OnGUI pass builds one multi-line label from StatsManager, pairing each column name with its
 * tracked value from index 1 on, so index 0 is never shown.
 */
using UnityEngine;

/// <summary>
/// Displays personal stats
/// </summary>
public class Quarters : MonoBehaviour 
{
    private string[] m_shipTexts;

	void Start () 
    {
	}

    

	void Update () {
	}


    void OnGUI()
    {
        string _tempString = string.Empty;
        for (int i = 1; i < StatsManager.StatsTrack.Length; i++)
        {
            _tempString += StatsManager.StatTrackColumnsNames[i] + " : " + StatsManager.StatsTrack[i] + "\n";
        }
        GUI.Label(new Rect(200,100,800,800),_tempString);
    }

    private void OnEnable()
    {
       
    }

}
