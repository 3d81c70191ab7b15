/*
 * HUD variant that shows a ship's name and shows or hides the shared HUD preview holder with its
 * own enabled state. Its Awake finds only the name label, small info and preview holder.
 */
using UnityEngine;

public class ShipOverviewSmall : ShipOverview
{
	public Transform ShipVisualHolder;

	private Transform m_shipPreviewHolder;
	private UILabel m_shipName;
	private Ship m_ship;


	private void Awake()
	{
		m_shipName = transform.Find("1ShipName/Label").GetComponent<UILabel>();
		m_smallInfo = transform.Find("2SmallInfo").GetComponent<ShipSmallInfo>();
		m_shipPreviewHolder = GameObject.Find("HUD/ShipPreview").transform;
		ShipVisualHolder = m_shipPreviewHolder.Find("PreviewHolder");
	}
	
	private void Start()
	{
		// Gives each stat array one row but leaves that row null.
		if(m_info == null)
		{
			m_info = new PartInfo();
			m_info.PartStatsYin = new float[1][];
			m_info.PartStatsYan = new float[1][];
		}
	}

	public void Init(Ship _ship)
	{
		m_shipName.text = m_info.PartName = _ship.ShipName;
		m_ship = _ship;

		BroadcastMessage("InitPart", SendMessageOptions.DontRequireReceiver);
	}
	
	private void Update()
	{
	}

	private void OnEnable()
	{
		// The check skips the toggle when this component has already been destroyed.
		if(this)
			m_shipPreviewHolder.gameObject.SetActive(true);
	}

	private void OnDisable()
	{
		if(this)
			m_shipPreviewHolder.gameObject.SetActive(false);
	}

	public Ship CurrentDisplayedShip { get { return m_ship; } }
}
