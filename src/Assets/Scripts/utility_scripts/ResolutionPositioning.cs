/*
 * Keeps this object's local position matched to the current screen ratio, recomputed every frame
 * from Global.CurrentScreenRatio.
 */
using UnityEngine;

public class ResolutionPositioning : MonoBehaviour
{
	public Vector3[] m_otherResPosition;
	private Vector3 m_defaultPosition;
	private int m_id;
	/// <summary>
	/// Indexed by the integer value of Global.CurrentScreenRatio, so that value must be 0, 1 or 2.
	/// </summary>
	private float[] m_otherResRatio = {1f, 0.85f, 0.667f};
	
	void Start()
	{
		m_defaultPosition = this.transform.localPosition;
		Reposition();
	}

	public void Reposition()
	{
		m_id = (int)Global.CurrentScreenRatio;
		// With fewer than three explicit positions, only x is scaled. For example, a default x of
		// 100 at index 1 becomes 85. Otherwise the explicit entry at that index is used.
		if (m_otherResPosition.Length < 3)
			this.transform.localPosition = new Vector3(m_defaultPosition.x * m_otherResRatio[m_id], m_defaultPosition.y, m_defaultPosition.z);
		else
			this.transform.localPosition = m_otherResPosition[m_id];
	}

	void Update()
	{
			Reposition();
	}
}
