// Stand-in for NGUI 2.x UILabel (Tasharen Entertainment); not the real NGUI.
public class UILabel : UIWidget
{
	public string text { get; set; } = string.Empty;
}
