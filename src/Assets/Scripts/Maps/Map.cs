/*
 * Minimap showing both carriers and cursors for the player, friendly units, decoys and enemies.
 * Start registers this instance as Global.Map, offsets the carriers and clones each cursor
 * template into a fixed pool before hiding the template. AddTarget and RemoveTarget claim or
 * release pool slots chosen by allegiance and type. Update advances one shared raster value in
 * [0,1) and hands it to every cursor. For team 2 every cursor is flagged Reversed.
 */
using UnityEngine;

public class Map : MonoBehaviour {

	/// <summary>
	/// Index 0 is the friendly carrier and index 1 the enemy carrier; the base positions are
	/// recorded before Start's 3-unit offsets.
	/// </summary>
	private Transform[] m_carriers = new Transform[2];
	private Vector3[] m_baseCarrierPos = new Vector3[2];
	/// <summary>
	/// The pool sizes cap how many targets can be shown at once: 3 friendly, 20 decoy and 20 enemy.
	/// Further AddTarget calls find no free slot and are dropped.
	/// </summary>
	private MapCursor[] m_friendlyCursors = new MapCursor[3];
	private MapCursor[] m_decoyCursors = new MapCursor[20];
	private MapCursor[] m_enemyCursors = new MapCursor[20];
	private MapCursor m_playerCursor;

	/// <summary>
	/// Raster cycles per second: 0.75 gives one sweep every ~1.33 s, and CommTowerDestroyed lowers
	/// it to 0.35 (~2.86 s).
	/// </summary>
	private float m_rasterSpeed = 0.75f;
	private float m_raster = 0;

	private bool m_reversed;

	// Use this for initialization
	void Start () {
		Global.Map = this;
		
		m_carriers[0] = transform.Find("Carriers/CarrierFriendly");
		m_carriers[1] = transform.Find("Carriers/CarrierEnemy");
		m_baseCarrierPos[0] = m_carriers[0].localPosition;
		m_baseCarrierPos[1] = m_carriers[1].localPosition;
		Vector3 tempScale = m_carriers[0].localScale;
		// Negating y flips the friendly carrier vertically; the carriers are then pushed 3 local
		// units apart, friendly down and enemy up.
		tempScale.y *= -1;
		m_carriers[0].localScale = tempScale;
		m_carriers[0].localPosition -= new Vector3(0,3,0);
		m_carriers[1].localPosition += new Vector3(0,3,0);

		m_reversed = Global.LocalPlayerSystem.TeamID == 2;

		m_playerCursor = transform.Find("Cursors/Player").GetComponent<MapCursor>();
		m_playerCursor.Reversed = m_reversed;
		// Only the player cursor applies the flag at once through ApplyReversed; the cloned
		// cursors are just given the flag.
		m_playerCursor.ApplyReversed();
		Transform cursorTemplate = transform.Find("Cursors/Friendly");
		for (int i = 0; i < m_friendlyCursors.Length; ++i) {
			// Assigning transform.parent keeps the clone's world transform, so its local scale is
			// reset to the template's afterwards.
			m_friendlyCursors[i] = ((Transform)Instantiate(cursorTemplate)).GetComponent<MapCursor>();
			m_friendlyCursors[i].name = "Friendly" + (i + 1);
			m_friendlyCursors[i].transform.parent = cursorTemplate.parent;
			m_friendlyCursors[i].transform.localScale = cursorTemplate.localScale;
			m_friendlyCursors[i].Reversed = m_reversed;
		}
		// The template is hidden after cloning, so only the clones show; the clones were made
		// while it was active.
		cursorTemplate.gameObject.SetActive(false);
		cursorTemplate = transform.Find ("Cursors/FriendlyDecoy");
		for (int i = 0; i < m_decoyCursors.Length; ++i) {
			m_decoyCursors[i] = ((Transform)Instantiate(cursorTemplate)).GetComponent<MapCursor>();
			m_decoyCursors[i].name = "FriendlyDecoy" + (i + 1);
			m_decoyCursors[i].transform.parent = cursorTemplate.parent;
			m_decoyCursors[i].transform.localScale = cursorTemplate.localScale;
			m_decoyCursors[i].Reversed = m_reversed;
		}
		cursorTemplate.gameObject.SetActive(false);
		cursorTemplate = transform.Find("Cursors/Enemy");
		// A single array holding the player cursor and the three friendly cursors is shared by all
		// twenty enemy cursors.
		MapCursor[] cursorsToCheck = new MapCursor[]{ m_playerCursor, m_friendlyCursors[0], m_friendlyCursors[1], m_friendlyCursors[2] }; 
		for (int i = 0; i < m_enemyCursors.Length; ++i) {
			m_enemyCursors[i] = ((Transform)Instantiate(cursorTemplate)).GetComponent<MapCursor>();
			m_enemyCursors[i].name = "Enemy" + (i + 1);
			m_enemyCursors[i].transform.parent = cursorTemplate.parent;
			m_enemyCursors[i].transform.localScale = cursorTemplate.localScale;
			m_enemyCursors[i].CheckAgainst = cursorsToCheck;
			m_enemyCursors[i].Reversed = m_reversed;
		}
		cursorTemplate.gameObject.SetActive(false);
  }
	
	// Update is called once per frame
	void Update () {
		// The wrap resets to 0 and discards any overshoot: for example, 0.99 + 0.02 becomes 0, not
		// 0.01.
		m_raster += Time.deltaTime * m_rasterSpeed;
		if(m_raster >= 1) {
			m_raster = 0;
		}
		m_playerCursor.Raster = m_raster;
		for (int i = 0; i < m_friendlyCursors.Length; ++i) {
			m_friendlyCursors[i].Raster = m_raster;
		}
		for (int i = 0; i < m_decoyCursors.Length; ++i) {
			m_decoyCursors[i].Raster = m_raster;
		}
		for (int i = 0; i < m_enemyCursors.Length; ++i) {
			m_enemyCursors[i].Raster = m_raster;
		}
	}

	/// <summary>
	/// Claims the first cursor whose Target is null; setting i to Length ends the loop after one
	/// claim. Any allegiance other than friendly or enemy goes to the player cursor, and its type
	/// is ignored.
	/// </summary>
	public void AddTarget(TargetableObject _target, MapCursor.CursorAllegiance _allegiance, MapCursor.CursorType _type) {
		if (_allegiance == MapCursor.CursorAllegiance.FRIENDLY) {
			if (_type != MapCursor.CursorType.DECOY) {
				for (int i = 0; i < m_friendlyCursors.Length; ++i) {
					if (m_friendlyCursors[i].Target == null) {
						m_friendlyCursors[i].Target = _target;
						m_friendlyCursors[i].Type = _type;
						i = m_friendlyCursors.Length;
					}
				}
			} else {
				for (int i = 0; i < m_decoyCursors.Length; ++i) {
					if (m_decoyCursors[i].Target == null) {
						m_decoyCursors[i].Target = _target;
						m_decoyCursors[i].Type = _type;
						i = m_decoyCursors.Length;
					}
				}
			}
		} else if (_allegiance == MapCursor.CursorAllegiance.ENEMY) {
			for (int i = 0; i < m_enemyCursors.Length; ++i) {
				if (m_enemyCursors[i].Target == null) {
					m_enemyCursors[i].Target = _target;
					m_enemyCursors[i].Type = _type;
					i = m_enemyCursors.Length;
				}
			}
		} else {
			m_playerCursor.Target = _target;
		}
	}

	/// <summary>
	/// Clears only the first cursor matching the target. The type must match the one used in
	/// AddTarget, because friendly and decoy cursors live in separate pools.
	/// </summary>
	public void RemoveTarget(TargetableObject _target, MapCursor.CursorAllegiance _allegiance, MapCursor.CursorType _type) {
		if (_allegiance == MapCursor.CursorAllegiance.FRIENDLY) {
			if (_type != MapCursor.CursorType.DECOY) {
				for (int i = 0; i < m_friendlyCursors.Length; ++i) {
					if (m_friendlyCursors[i].Target == _target) {
						m_friendlyCursors[i].Target = null;
						i = m_friendlyCursors.Length;
					}
				}
			} else {
				for (int i = 0; i < m_decoyCursors.Length; ++i) {
					if (m_decoyCursors[i].Target == _target) {
						m_decoyCursors[i].Target = null;
						i = m_decoyCursors.Length;
					}
				}
			}
		} else if (_allegiance == MapCursor.CursorAllegiance.ENEMY) {
			for (int i = 0; i < m_enemyCursors.Length; ++i) {
				if (m_enemyCursors[i].Target == _target) {
					m_enemyCursors[i].Target = null;
					i = m_enemyCursors.Length;
				}
			}
		} else {
			m_playerCursor.Target = null;
		}
	}

	/// <summary>
	/// Only enemy cursors are checked, and every match receives DealtDamage because the loop does
	/// not stop at the first one.
	/// </summary>
	public void TargetReceivedDamage(int _id) {
		for (int i = 0; i < m_enemyCursors.Length; ++i) {
			if (m_enemyCursors[i].Target != null && _id == m_enemyCursors[i].Target.TargetID) {
				m_enemyCursors[i].DealtDamage();
			}
		}
	}

	/// <summary>
	/// Speeds up the alpha of the friendly and decoy cursors to 1.2 and slows the shared raster;
	/// the enemy and player cursors are left unchanged.
	/// </summary>
	public void CommTowerDestroyed() {
		for (int i = 0; i < m_friendlyCursors.Length; ++i) {
			m_friendlyCursors[i].AlphaSpeed = 1.2f;
		}
		for (int i = 0; i < m_decoyCursors.Length; ++i) {
			m_decoyCursors[i].AlphaSpeed = 1.2f;
		}
		m_rasterSpeed = 0.35f;
	}
}
