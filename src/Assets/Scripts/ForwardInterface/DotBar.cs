/*
 * Builds a row or column of dot instances in Start and shows a count by activating only the first
 * CurrentNumber of them. CurrentNumber should be set only after Start has filled the dots array.
 */
using UnityEngine;

public class DotBar : MonoBehaviour {

	private int m_currentNumber = 1;
	public int MaxNumber = 1;
	public Transform DotPrefab;
	public bool XAxis = true;
	public Vector2 SpaceToCover = Vector2.one;
	public bool InvertFilling = false;
	public float SPACING;

	private Vector3 m_dotSize;
	private Transform[] m_dots;

	// Use this for initialization
	void Start () {
		m_dots = new Transform[MaxNumber];
		Vector3 dotScale = DotPrefab.localScale;

		// The dot length along the axis shares SpaceToCover.x, minus the gaps, evenly between the
		// dots; e.g. width 10 with 3 dots and spacing 1 gives (10 - 2) / 3 ≈ 2.67.
		m_dotSize = XAxis ? new Vector3(((SpaceToCover.x - SPACING * (MaxNumber - 1)) / MaxNumber), dotScale.y, dotScale.z) : new Vector3(dotScale.x, ((SpaceToCover.x - SPACING * (MaxNumber - 1)) / MaxNumber), dotScale.z);
		for (int i = 0; i < MaxNumber; i++) {
			// The dots are centred on the parent: the first sits at -(size + spacing) * (MaxNumber
			// - 1) / 2, and each later one steps by size + spacing.
			Vector3 position = XAxis ? new Vector3((m_dotSize.x + SPACING) * (MaxNumber - 1) / -2 + i * (m_dotSize.x + SPACING), 0, 0) : new Vector3(0, (m_dotSize.y + SPACING) * (MaxNumber - 1) / -2 + i * (m_dotSize.y + SPACING), 0);
			// InvertFilling reverses the array index, so the count fills from the other end of the
			// bar.
			int x = InvertFilling ? MaxNumber - 1 - i : i;
			m_dots[x] = (Transform)Instantiate(DotPrefab, Vector3.zero, new Quaternion(0, 0, 0, 0));
			m_dots[x].parent = transform;
			m_dots[x].localPosition = position;
			m_dots[x].localScale = m_dotSize;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public int CurrentNumber{
		get {
			return m_currentNumber;
		}
		set {
			m_currentNumber = value;
			// A count above MaxNumber shows every dot; zero or a negative count hides them all.
			for (int i = 0; i < MaxNumber; ++i) {
				(m_dots[i]).gameObject.SetActive(i < m_currentNumber);
			}
		}
	}

	public void ChangeColor(Color _color) {

	}
}
