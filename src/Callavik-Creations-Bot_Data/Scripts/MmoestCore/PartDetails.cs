/*
 * Represents a shop entry for one part with an expanding details panel. AfterStatsInit stores the
 * PartInfo, sets the button text and builds one stats text per mark from its nonzero stats.
 * MarkSelected then switches which mark's text and buy state are shown. Update animates the panel
 * between a collapsed and a full scale and shows its inner items only when fully open. Buying goes
 * through DatabaseManager and then asks the parent ShopPage to refresh.
 */
using UnityEngine;

public class PartDetails : MonoBehaviour {

	public int PartID;

	private PartInfo m_marks;

	private int m_currentDisplayedMark;

	private string[] m_statsTexts;

	//Refs
	private ShopPage m_shopPage;
	private Button m_button;
	private Transform m_details;
	private Transform m_detailsEnable;
	private TextMesh m_statsText;
	private Button m_buyButton;

	//Animations
	private bool m_detailsOpen;
	private float m_detailsLerp;
	public float OpenSpeed = 2.0f;
	private Vector3 m_startScale = new Vector3(1,0.17f,1);
	private Vector3 m_targetScale = new Vector3(1,1,1);

	private void Awake()
	{
		// The object must be a direct child of a ShopPage.
		m_shopPage = transform.parent.GetComponent<ShopPage>();
		m_button = transform.Find("DetailsButton").GetComponent<Button>();
		m_details = transform.Find("Info/Details");
		m_detailsEnable = m_details.Find("EnableItems");
		m_buyButton = m_detailsEnable.transform.Find("Buy").GetComponent<Button>();
		m_statsText = m_detailsEnable.Find("Text").GetComponent<TextMesh>();
	}

	private void Init() 
	{
		m_details.transform.localScale = m_startScale;
		m_detailsEnable.gameObject.SetActive(false);
	}

	public void AfterStatsInit(PartInfo _info)
	{
		m_marks = _info;

		m_button.Text = m_marks.PartName;

		m_currentDisplayedMark = 0;

		// One string is built per mark, and each nonzero stat j adds a line named by casting j to
		// Stats.StatName. A mark with all-zero stats leaves its string null.
		m_statsTexts = new string[m_marks.PartStatsYin.Length];
		for (int i = 0; i < m_marks.PartStatsYin.Length; i++) 
		{
			for(int j = 0; j < m_marks.PartStatsYin[i].Length; j++)
			{
				if(m_marks.PartStatsYin[i][j] != 0)
				{
					m_statsTexts[i] += (Stats.StatName)j + " : " + m_marks.PartStatsYin[i][j] + "\n";
				}
			}
		}

		ChangeMarkInfo();

	}

	private void Update() 
	{
		if (m_detailsOpen)
		{
			// The lerp value can overshoot 1 or drop below 0 by one frame's step; Vector3.Lerp
			// clamps it, so the scale stays between the two targets.
			if (m_detailsLerp < 1)
			{
				m_detailsLerp += Time.deltaTime * OpenSpeed;
			}
		} else
		{
			if (m_detailsLerp > 0)
			{
				m_detailsLerp -= Time.deltaTime * OpenSpeed;
			}
		}

		//Refresh
		if (m_detailsLerp >= 1 && !m_detailsEnable.gameObject.activeInHierarchy)
		{
			m_detailsEnable.gameObject.SetActive(true);
		} else if (m_detailsLerp < 1 && m_detailsEnable.gameObject.activeInHierarchy)
		{
			m_detailsEnable.gameObject.SetActive(false);
		}
		m_details.transform.localScale = Vector3.Lerp(m_startScale, m_targetScale, m_detailsLerp);
	}

	private void ChangeMarkInfo()
	{
		// An index past the stats array keeps the previous text, but the buy state is still
		// refreshed.
		if(m_currentDisplayedMark < m_statsTexts.Length)
		{
			m_statsText.text = m_statsTexts[m_currentDisplayedMark];
		}
		UpdateAvailabality();
	}

	public void UpdateAvailabality()
	{
		// The button reads "Owned" if bought and "Locked" if the part is locked or short of XP. It
		// reads "Buy" only when every required part exists and is Available; otherwise it is left
		// as it was.
		if (m_marks.BoughtMarks[m_currentDisplayedMark])
		{
			m_buyButton.Text = "Owned";
			m_buyButton.Enabled = false;
		} else if (m_marks.Unlocked && m_marks.PartReq.MarkXP[m_currentDisplayedMark] <= m_marks.MasteryPoints)
		{
			bool reqParts = true;

			for (int i = 0; i < m_marks.PartReq.ReqParts.Length; i++) 
			{
				if (StatsManager.GetPart(m_marks.PartReq.ReqParts[i]) == null || !StatsManager.GetPart(m_marks.PartReq.ReqParts[i]).Available)
				{
					reqParts = false;
					i = m_marks.PartReq.ReqParts.Length;
				}
			}

			if (reqParts)
			{
				m_buyButton.Text = "Buy";
				m_buyButton.Enabled = true;
			}
		} else
		{
			m_buyButton.Text = "Locked";
			m_buyButton.Enabled = false;
		}
	}

	private void Open()
	{
		m_detailsOpen = true;
	}

	private void Close()
	{
		m_detailsOpen = false;
	}

	public void ButtonPressed()
	{
	}

	public void BuyButtonPressed()
	{
		DatabaseManager.BuyPart(PartID, m_currentDisplayedMark);
		m_shopPage.UpdatePagePartSlotAvailabality();
	}

	public void MarkSelected(int _mark)
	{
		// _mark is one-based and stored zero-based.
		m_currentDisplayedMark = _mark - 1;
		ChangeMarkInfo();
	}

	private void OnEnable()
	{
		// Every enable snaps the panel back to its collapsed scale with inner items hidden.
		Init();
	}
}
