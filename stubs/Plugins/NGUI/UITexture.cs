// Stand-in for NGUI 2.x UITexture (Tasharen Entertainment); not the real NGUI.
public class UITexture : UIWidget
{
}
