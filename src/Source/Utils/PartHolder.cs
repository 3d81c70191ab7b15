/*
 * Holds the part shown by one display and drives its child views. Every Init overload ends in
 * Init(id, info), which stores the part and broadcasts InitPart through this object and its
 * children, so each view redraws from this holder's getters. The displayed mark and mode live
 * here, and changing either one rebroadcasts only while a part is loaded. Reset loads part 0 with
 * no info, closes the details panel and disables its button.
 */
using System;
using UnityEngine;

public class PartHolder : MonoBehaviour 
{
	#region Member Variables

	public int PartID;

	#region Public Variables

	public string[] STATS_COLOR = new string[] {"[FFFFFF]", "[FF0000]", "[00FF00]"};

	#endregion

	#region Private Variables

	protected PartInfo			m_info;
	protected int				m_currentDisplayedMark;
	protected int				m_currentDisplayedMode;
	protected PartDetailedStats	m_detailsPanel;

	#endregion

	#endregion

	#region Monobehaviour Functions

	void Awake()
	{
		// Requires a direct child named 4Details that carries PartDetailedStats; Reset,
		// CloseDetailPanel and IsPanelOpen all use it.
		m_detailsPanel = transform.Find("4Details").GetComponent<PartDetailedStats>();
	}

	#endregion

	#region Action Functions

	public void Init(int _partID)
	{
		Init(_partID, StatsManager.GetPart(_partID));
	}

	public void Init(int _partID, int _mark)
	{
		Init(_partID, StatsManager.GetPart(_partID), _mark);
	}

	public void Init(int _partID, PartInfo _info)
	{
		PartID = _partID;
		m_info = _info;

		// Part ID 0, which Reset passes, leaves the details button as it is.
		if(_partID != 0)
		{
			m_detailsPanel.EnableDetailsButton(true);
		}

		// Send Init Part Message
		BroadcastMessage("InitPart", _partID, SendMessageOptions.DontRequireReceiver);
	}

	public void Init(int _partID, PartInfo _info, int _mark)
	{
		// Set before the broadcast so the child views read the new mark.
		m_currentDisplayedMark = _mark;

		Init(_partID, _info);
	}

	public void Reset()
	{
		Init(0, null, 0);

		// IF THE PANEL'S OPEN CLOSE IT

		if(m_detailsPanel.Open)
		{
			m_detailsPanel.ButtonPressed();
		}

		m_detailsPanel.EnableDetailsButton(false);
	}

	#endregion

	void Update () 
	{
	
	}

	#region Public Functions

	public void ChangeDisplayedMark(int _mark)
	{
		// Takes a 1-based mark and stores a 0-based index, so mark 1 gives index 0.
		m_currentDisplayedMark = _mark - 1;

		// IF A PART IS LOADED, UPDATE VISUALS
		if(m_info != null)
		{
			// Send Init Part Message
			BroadcastMessage("InitPart", PartID, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void ChangeDisplayedMode()
	{
		// Flips between 0 and 1; any other stored value becomes 0.
		m_currentDisplayedMode = m_currentDisplayedMode == 0 ? 1 : 0;

		// IF A PART IS LOADED, UPDATE VISUALS
		if(m_info != null)
		{
			// Send Init Part Message
			BroadcastMessage("InitPart", PartID, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion

	#region Utility Functions

	public void CloseDetailPanel()
	{
		m_detailsPanel.ButtonPressed();
	}

	#endregion

	#region Getters / Setters

	public PartInfo Info
	{
		get { return m_info; }
	}

	/// <summary>
	/// These stat getters dereference m_info, so they work only while a part is loaded.
	/// </summary>
	public string[] StatsText
	{
		get { return m_info.RefinedInfo.QuickStatsTexts; }
	}

	public float[,,] QuickStats
	{
		get { return m_info.RefinedInfo.QuickStats; }
	}

	public string[] DetailsText
	{
		get { return m_info.RefinedInfo.DetailsTexts; }
	}

	public float[,,] DetailsStats
	{
		get { return m_info.RefinedInfo.DetailsStats; }
	}

	public int CurrentDisplayedMark
	{
		get 
		{ 
			return m_currentDisplayedMark;
		}
		set 
		{ 
			m_currentDisplayedMark = value;
		}
	}

	public int CurrentDisplayedMode
	{
		get
		{
			return m_currentDisplayedMode;
		}
		set
		{
			m_currentDisplayedMode = value;
		}
	}

	public float[][] CurrentModeStats
	{
		get 
		{ 
			// Mode 0 picks PartStatsYin and every other value picks PartStatsYan.
			return m_currentDisplayedMode == 0 ? m_info.PartStatsYin : m_info.PartStatsYan;
		}
	}

	public bool IsPanelOpen
	{
		get { return m_detailsPanel.Open; }
	}

	#endregion
}
