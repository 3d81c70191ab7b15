// Stand-in for NGUI 2.x UIWidget (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color { get; set; } = Color.white;
	public Pivot pivot { get; set; } = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}
