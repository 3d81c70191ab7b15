// Stand-in for NGUI 2.x UIButtonColor (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.gray;
}
