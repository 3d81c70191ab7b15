/*
 * Ship version of PartSmallInfo. In Awake it binds five stat TextMesh labels and three damage-type
 * icons from fixed child paths under its own transform. InitPart and Update are empty here, so
 * these labels receive no values from this class.
 */
using UnityEngine;

public class ShipSmallInfo : PartSmallInfo
{
	#region attributes
	// Attributes
	protected TextMesh		m_shieldText;			// Shield text
	protected TextMesh		m_energyText;			// EnergyText
	protected TextMesh		m_resistText;			// Resistance text
	protected TextMesh		m_speedText;			// Speed text
	protected TextMesh		m_handlingText;			// Handling text
	#endregion

	#region Initialization
	//========================================================
	protected override void	Awake()
	{
		// Runs the base setup before the ship-specific children are looked up.
		BaseAwake();

		m_shieldText		= transform.Find("Text/Shields").GetComponent<TextMesh>();
		m_energyText		= transform.Find("Text/Energy").GetComponent<TextMesh>();
		m_resistText		= transform.Find("Text/Resist").GetComponent<TextMesh>();
		m_speedText			= transform.Find("Text/Speed").GetComponent<TextMesh>();
		m_handlingText		= transform.Find("Text/Handling").GetComponent<TextMesh>();

		// Three icon slots are created here, replacing any array the base class may have set up.
		m_dTypeIcons		= new DTypeIcon[3];
		m_dTypeIcons[0]		= transform.Find("DTypeIcon1").GetComponent<DTypeIcon>();
		m_dTypeIcons[1]		= transform.Find("DTypeIcon2").GetComponent<DTypeIcon>();
		m_dTypeIcons[2]		= transform.Find("DTypeIcon3").GetComponent<DTypeIcon>();
		// All icons start hidden; code that fills them shows them as needed.
		for (int i = 0; i < m_dTypeIcons.Length; ++i)
			m_dTypeIcons[i].gameObject.SetActive(false);
	}
	//========================================================
	protected override void	InitPart()
	{}
	#endregion
	
	#region MonoBehaviour
	//========================================================
	//========================================================
	void	Update()
	{}
	#endregion
}
