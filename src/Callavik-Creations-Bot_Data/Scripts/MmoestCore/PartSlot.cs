/*
 * Provides a button showing a part's name; pressing it hands PartID and the stored PartInfo to
 * Holder. StatsText gives the part's quick stats texts, or an empty array until AfterStatsInit has
 * run.
 */
using UnityEngine;

public class PartSlot : MonoBehaviour {

	//References
	public int PartID;
	public PartHolder Holder;

	//Part Database
	private PartInfo m_partInfo;

	private Button m_button;

	private void Awake()
	{
		m_button = transform.Find("Button").GetComponent<Button>();
	}

	public void AfterStatsInit(PartInfo _info)
	{
		m_partInfo = _info;
		m_button.Text = m_partInfo.PartName;
	}

	private void Update()
	{
	}

	public void UpdateAvailabality()
	{
	}

	public void ButtonPressed()
	{
		Holder.Init(PartID, m_partInfo);
	}

	public string[] StatsText
	{
		get { return (m_partInfo != null ? m_partInfo.RefinedInfo.QuickStatsTexts : new string[0]); }
	}

}
