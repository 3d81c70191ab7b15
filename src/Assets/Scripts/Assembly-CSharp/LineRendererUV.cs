/*
 * Stretches the line material's horizontal tiling to its authored value times Distance / 10 each
 * frame. Distance 10 keeps it, and 20 doubles it.
 */
using UnityEngine;

public class LineRendererUV : MonoBehaviour {
	
	public float Distance = 10;
	
	private LineRenderer m_lineRenderer;
	
	private float m_baseStretch;
	
	private void Awake(){
		m_lineRenderer = GetComponent<LineRenderer>();
		m_baseStretch = m_lineRenderer.material.mainTextureScale.x;
	}
	private void Update(){
		
		Vector3 scale = m_lineRenderer.material.mainTextureScale;
		scale.x = m_baseStretch * Distance * 0.1f;
		m_lineRenderer.material.mainTextureScale = scale;
	}
}
