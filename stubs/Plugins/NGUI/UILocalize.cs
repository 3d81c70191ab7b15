// Stand-in for NGUI 2.x UILocalize (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(key)) label.text = Localization.Localize(key);
	}
}
