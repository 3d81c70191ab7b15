/*
 * In Start, collects the PartSlot and PartDetails components under this page, logs the slot part
 * IDs and gives each component its StatsManager part by PartID through AfterStatsInit.
 * UpdatePagePartSlotAvailabality then refreshes both sets, so it needs Start to have filled the
 * arrays first.
 */
using UnityEngine;

public class ShopPage : MonoBehaviour 
{
    private PartSlot[] m_partSlots;
    private PartDetails[] m_partDetails;

    public ShopPage()
    {
    }
    void Start () 
    {
        // Without includeInactive, components on inactive children are skipped, and they receive
        // neither AfterStatsInit nor availability updates.
        m_partSlots = GetComponentsInChildren<PartSlot>();

        int[] _tempArray = new int[m_partSlots.Length];
        for (int i = 0; i < m_partSlots.Length; i++)
        {
            _tempArray[i] = m_partSlots[i].PartID;
        }

        Debug.Log(Global.ArrayToString(_tempArray));
       
        for (int i = 0; i < m_partSlots.Length; i++)
        {
            m_partSlots[i].AfterStatsInit(StatsManager.GetPart(m_partSlots[i].PartID));
        }

        m_partDetails = GetComponentsInChildren<PartDetails>();
        for (int i = 0; i < m_partDetails.Length; i++)
        {
            m_partDetails[i].AfterStatsInit(StatsManager.GetPart(m_partDetails[i].PartID));
        }

        
    }

    public void UpdatePagePartSlotAvailabality()
    {
        for (int i = 0; i < m_partSlots.Length; i++)
        {
            m_partSlots[i].UpdateAvailabality();
        }
        for (int i = 0; i < m_partDetails.Length; i++)
        {
            m_partDetails[i].UpdateAvailabality();
        }
    }
    
	void Update () 
    {
	}

}
