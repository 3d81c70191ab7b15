/*
 * Serves as an abstract base for list views and computes the column layout from the screen size in
 * Awake. Column widths can be derived from ratios, the total width includes 5-unit gaps, and the
 * starting row position centres the list horizontally at StartPosYRatio of the screen height.
 * Subclasses supply rows, headers and display through the virtual methods.
 */
using UnityEngine;

public abstract class ListView : MonoBehaviour {

	public float RowHeight = 20f;
	public float Height = 8f;

	protected float m_width;

	public string[] ColumnsName;
	public int[] ColumnsWidth;
	public int[] ColumnsWidthRatio;
	public bool IsColumnsWidthRatio;
	protected Vector2 m_scrollBarPos;

	public float StartPosYRatio = 0f;
	protected float m_rowStartingPosX;
	protected float m_rowStartingPosY;

	//Classes
	public abstract class ListViewRow 
	{
		public int ID;

		/// <summary>
		/// Static, so the value is shared by every row of every list.
		/// </summary>
		public static int NbColumns;

		protected float m_width;

		public Material FirstColumnHeadMaterial;
		public Material LastColumnHeadMaterial;
		public Material OthersColumnHeadMaterial;
	}

	public float StartingPosY
	{
		get { return m_rowStartingPosY; }
		set { m_rowStartingPosY = value; }
	}
	public float StartingPosX
	{
		get { return m_rowStartingPosX; }
		set { m_rowStartingPosX = value; }
	}

	public float Width
	{
		get { return m_width; }
		set { m_width = value; }
	}

	protected void Awake() 
	{
		if (IsColumnsWidthRatio)
		{
			for (int i = 0; i < ColumnsWidth.Length; i++) 
			{
				// Integer division, so a 1920-pixel screen with ratio 4 gives 480.
				ColumnsWidth[i] = Screen.width / ColumnsWidthRatio[i];
			}
		}

		m_width = 0f;
		// The loop runs over ColumnsName, so ColumnsWidth needs at least as many entries.
		for (int i = 0; i < ColumnsName.Length; i++) 
		{
			m_width += ColumnsWidth[i];
		}

		// Example: widths 100, 200 and 100 give 400 + 10 = 410. On a 1920-wide screen the rows
		// then start at x = 960 - 205 = 755.
		m_width += 5 * (ColumnsWidth.Length - 1);

		m_rowStartingPosX = Screen.width * 0.5f - m_width * 0.5f;
		m_rowStartingPosY = Screen.height * StartPosYRatio;
	}

	protected void Start() 
	{
	}
	
	protected void Update() 
	{
	}

	public virtual void ClearRows()
	{
	}

	protected virtual void ShowHeaders()
	{
	}
	
	public virtual void Show()
	{
	}
}
