/*
 * A Button that, when pressed, asks the InventoryMenu two levels up the hierarchy to redisplay
 * using this button's number, which the list assigns through ButtonNumber.
 */
using UnityEngine;

public class RadioButtonList : Button
{
    public Transform m_partList;
    public string m_listName;

    private int m_buttonNumber;
    private InventoryMenu m_parentList;
    public int ButtonNumber { get { return m_buttonNumber; } set { m_buttonNumber = value; } }
    public InventoryMenu TheList { get { return m_parentList; } }
    

    void Awake()
    {
        base.Awake();
        // The grandparent of this object must carry the InventoryMenu that OnMouseDown reports to.
        m_parentList = transform.parent.parent.GetComponent<InventoryMenu>();
    }

    void OnMouseDown()
    {
        m_parentList.UpdateDisplay(m_buttonNumber);
    } 
}
