/*
 * Points this camera at a chosen transform. Setting Target turns the camera on and parents it
 * under the target or its FocusTargetOffset child. Each frame, Update moves the camera to that
 * child's pose, or to the target's pose plus the offsets, and switches the camera off once no
 * target remains.
 */
using UnityEngine;

public class FocusCamera : MonoBehaviour
{
    public Vector3 PositionOffset = new Vector3();
    public Vector3 RotationOffset = new Vector3();

    private const int FOCUS_LAYER = 25;

    private Transform m_target = null;
    private Transform m_targetCustomOffset = null;

    private int m_targetLayer = 0;
    private Transform m_originalParent = null;

    void Awake()
    {
        // Stored so that clearing Target can return the camera to its starting parent.
        m_originalParent = transform.parent;
    }

    void Update()
    {
        if (m_target)
        {
            if (m_targetCustomOffset)
            {
                transform.position = m_targetCustomOffset.position;
                transform.rotation = m_targetCustomOffset.rotation;
            }
            else
            {
                transform.position = m_target.position + PositionOffset;
                // The offset is added to the Euler angles, so RotationOffset is in degrees on top
                // of the target's rotation.
                transform.rotation = Quaternion.Euler(m_target.rotation.eulerAngles + RotationOffset);
            }
        }
        else if (this.camera.enabled)
        {
            // A null or destroyed target turns the camera off here, because setting Target to null
            // only reparents the camera.
            this.camera.enabled = false;
        }
    }

    public Transform Target
    {
        get
        {
            return m_target;
        }

        set
        {
            m_target = value;

            if (m_target)
            {
                camera.enabled = true;
                m_targetCustomOffset = m_target.Find("FocusTargetOffset");
                transform.parent = m_targetCustomOffset != null ? m_targetCustomOffset : m_target;
            }
            else
            {
                transform.parent = m_originalParent; 
            }
        }
    }
}
