// Stand-in for NGUI 2.x UISprite (Tasharen Entertainment); not the real NGUI.
public class UISprite : UIWidget
{
	public string spriteName { get; set; }
}
