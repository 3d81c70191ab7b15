/// <summary>
/// On each InitPart broadcast, shows the name of the holder's part at the current mark in its
/// Label, or "Part Name" when no part is loaded.
/// </summary>
public class PartTitle : PartHolderPart
{
	private UILabel			m_text;

	protected override void Awake()
	{
		base.Awake();

		m_text = transform.Find("Label").GetComponent<UILabel>();
	}

	protected override void InitPart()
	{
		base.InitPart();

		if(m_partHolder.Info != null)
		{
			m_text.text = m_partHolder.Info.PartMarkName[m_partHolder.CurrentDisplayedMark];
		}
		else
			m_text.text = "Part Name";
	}
}
