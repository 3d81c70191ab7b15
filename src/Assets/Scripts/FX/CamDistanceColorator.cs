/*
 * Each frame, recolors this object's material by its distance to a camera, writing one gradient
 * sample per DistColors entry into that entry's named shader color.
 */
using UnityEngine;

[System.Serializable]
public class CamDistColor
{
    public Vector2 Distance;
    public Gradient DistColor;
    public string ColorName = "_MainColor";
}

public class CamDistanceColorator : MonoBehaviour
{
    public CamDistColor[] DistColors;
    public Transform TargetCamera;

    public Transform ThisTransform;

    private float m_distToCamera;

    private Material m_material;

	// Use this for initialization
	void Start ()
    {
        m_material = renderer.material;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // A missing or inactive camera is replaced by the main camera, but only once the local
        // player has a ship.
        if (TargetCamera == null || !TargetCamera.gameObject.activeInHierarchy)
        {
            if(ConnectedShipList.LocalPlayer.PlayerCurrentShip != null)
            {
                TargetCamera = Global.MainCamera.transform;
            }
        }
        if(TargetCamera != null)
        {
            // Distance is measured from ThisTransform when it is assigned, otherwise from this
            // object's own transform.
            m_distToCamera = Vector3.Magnitude((ThisTransform ? ThisTransform.position : transform.position) - TargetCamera.position);
            for (int i = 0; i < DistColors.Length; i++)
            {
                m_material.SetColor(DistColors[i].ColorName, DistColors[i].DistColor.Evaluate(m_distToCamera.GetLerpValue(DistColors[i].Distance.x, DistColors[i].Distance.y)));
            }
        }
	}
}
