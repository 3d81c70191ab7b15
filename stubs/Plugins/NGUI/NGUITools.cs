// Stand-in for NGUI 2.x NGUITools (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	// like NGUI: activates the object, and its children too when all of them are inactive
	static void Activate(Transform _t)
	{
		_t.gameObject.SetActive(true);
		for (int i = 0; i < _t.GetChildCount(); i++)
			if (_t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < _t.GetChildCount(); i++) Activate(_t.GetChild(i));
	}
}
