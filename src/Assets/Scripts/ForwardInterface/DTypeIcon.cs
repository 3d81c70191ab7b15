/*
 * Shows one or two damage types on a two-sprite icon. Each sprite's name comes from the texture of
 * the matching entry in DamageTypeManager.AllDamageTypes, and Awake must have run before SetDtypes
 * is called.
 */
using UnityEngine;

public class DTypeIcon : MonoBehaviour {

	private UISprite m_left;
	private UISprite m_right;

	// Use this for initialization
	void Awake () {
		m_left = transform.Find("Left").GetComponent<UISprite>();
		m_right = transform.Find("Right").GetComponent<UISprite>();
	}

	public void SetDtypes(int _dType) {
		SetDtypes(_dType, _dType);
	}

	public void SetDtypes(int _left, int _right) {
		m_left.spriteName = DamageTypeManager.AllDamageTypes[_left].GetTexture().name;
		m_right.spriteName = DamageTypeManager.AllDamageTypes[_right].GetTexture().name;
	}
}
