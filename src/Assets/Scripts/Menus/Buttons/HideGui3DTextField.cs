/*
 * Hides every GUIText3DContainer under this object's parent on click, and shows them again when
 * this component is enabled.
 */
using UnityEngine;

public class HideGui3DTextField : MonoBehaviour
{
    GUIText3DContainer[] m_textfields;
    
    void Start()
    {
        // Collected once at Start, so containers added later are not affected; an OnEnable before
        // the first Start finds null and does nothing.
        m_textfields = transform.parent.GetComponentsInChildren<GUIText3DContainer>();
    }  

    void Update()
    {
    }

    void OnClick()
    {
        if (m_textfields != null)
        {
            for (int i=0; i < m_textfields.Length; ++i)
            {
                m_textfields[i].gameObject.SetActive(false);
            }
        }
    }

    void OnEnable()
    {
        if (m_textfields != null)
        {
            for (int i=0; i < m_textfields.Length; ++i)
            {
                m_textfields[i].gameObject.SetActive(true);
            }
        }
    }
}
