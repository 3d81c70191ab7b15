/*
 * Places a cursor on a 2D map from its target's world position and drives its alpha from a
 * sweeping Raster value. Each time the raster passes the cursor, the cursor may flash to full
 * alpha, then fade at AlphaSpeed to a floor of 0.2. An enemy cursor flashes only if some
 * CheckAgainst target lies within the local player's first ship radar range with nothing blocking
 * the line between them, unless DealtDamage was called.
 */
using UnityEngine;

public class MapCursor : MonoBehaviour {

	public enum CursorAllegiance {
		PLAYER,
		FRIENDLY,
		ENEMY
	}

	public enum CursorType {
		SHIP,
		DECOY
	}

	public TargetableObject Target;
	public CursorAllegiance Allegiance;
	public CursorType Type;
	public MapCursor[] CheckAgainst;
	private UISprite m_sprite;
	private bool m_flashed = false;
	private float m_alpha = 0;

	public float AlphaSpeed = 0;
	public float Raster;
	public bool Reversed;
	private bool m_canFlash;
	private bool m_dealtDamage;

	private Vector2 POSITION_MULTIPLIER = new Vector2(0.1f, 0.083f);
	private Vector2 POSITION_OFFSET = new Vector2(0f, 12);

	// Use this for initialization
	void Start () {
		m_sprite = GetComponentInChildren<UISprite>();
		ApplyReversed();
	}
	
	// Update is called once per frame
	public void Update () {
		if (Target != null) {
			// – Update Position
			Vector3 position = Target.transform.position;
			if (Reversed) {
				position *= -1;
			}
			// World z becomes map y; e.g. world (50, 0, 120) maps to (5, 9.96 + 12 = 21.96).
			position.y = position.z;
			position.z = 0;
			position.x *= POSITION_MULTIPLIER.x;
			position.y *= POSITION_MULTIPLIER.y;
			position += (Vector3)POSITION_OFFSET;

			// This maps map x from -100..100 onto 0..1; e.g. x 0 gives 0.5.
			float currentCursorPos = (position.x + 100) * 0.005f;
			// The cursor flashes once per pass; m_flashed blocks it until the raster drops back
			// below the cursor.
			m_canFlash = !m_flashed && Raster > currentCursorPos;
			if (m_flashed && Raster < currentCursorPos) {
				m_flashed = false;
			}
			// With AlphaSpeed 0, the cursor follows its target continuously. Otherwise it moves
			// only when it flashes and stays at the last seen spot between sweeps.
			if (AlphaSpeed == 0 || m_canFlash) {
				if (!m_sprite.enabled) {
					m_sprite.enabled = true;
				}
				transform.transform.localPosition = position;
				if(Allegiance != CursorAllegiance.ENEMY) {
					Quaternion rotation = Target.transform.localRotation;
					Vector3 euler = rotation.eulerAngles;
					euler.z = -euler.y;
					euler.x = euler.y = 0;
					transform.localRotation = Quaternion.Euler(euler);
				}
			}

			if (m_canFlash) {
				if (Allegiance == CursorAllegiance.ENEMY && !m_dealtDamage) {
						m_alpha = 0;
						float radarrange = ConnectedShipList.LocalPlayer.PlayerShips[0].MaxRadarRange;
						// The range is squared so it can be compared with SqrMagnitude without a
						// square root.
						radarrange *= radarrange;
						for (int i = 0; i < CheckAgainst.Length; ++i) {
							if (CheckAgainst[i].Target != null
							    && Vector3.SqrMagnitude(Target.transform.position - CheckAgainst[i].Target.transform.position) < radarrange
							    && !Physics.Linecast(Target.transform.position, CheckAgainst[i].Target.transform.position, ConnectedShipList.IgnoreProjectilesAndShipsLayerMasks)) {
									m_alpha = 1;
							}
						}
				} else {
					m_alpha = 1;
					m_dealtDamage = false;
				}
				m_flashed = true;
			}

			if (m_alpha > 0.2f) {
				m_alpha -= AlphaSpeed * Time.deltaTime;
			} else if (m_alpha != 0.2f && m_alpha != 0) {
				m_alpha = 0.2f;
			}
		} else if (m_sprite.enabled) {
			m_sprite.enabled = false;
		}

		if(m_sprite.alpha != m_alpha) {
			m_sprite.alpha = m_alpha;
		}
	}

	public void DealtDamage() {
		m_dealtDamage = true;
	}

	public void ApplyReversed() {
		if(Reversed){
			transform.localScale *= -1;
		}
	}
}
