using UnityEngine;

public class HangarFromMain : MonoBehaviour
{
	// Use this for initialization

    private Button m_button;
    public InventoryMenu Inventory;

    void Awake ()
    {
        m_button = transform.GetComponent<Button>();
        m_button.Click += HangarButtonClick;
    }	
	
	// Update is called once per frame
    void Update()
    {
    }

    void HangarButtonClick(object _sender, System.EventArgs _e)
    {
        if (!Inventory.gameObject.activeInHierarchy)
        {
            Inventory.UpdateDisplay(0);
        }
    }
}
