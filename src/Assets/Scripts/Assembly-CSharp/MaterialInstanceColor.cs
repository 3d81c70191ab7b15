/*
 * At start, writes Colors[i] into the colour property ColorNames[i] on this renderer's own
 * material instance.
 */
using UnityEngine;

public class MaterialInstanceColor : MonoBehaviour {

	public string[] ColorNames = new string[] {
		"_TintColor"
	};
	
	public Color[] Colors = new Color[] {
		Color.gray
	};
	
	void Start () {
	
		for(int i = 0; i < ColorNames.Length; i++){
			renderer.material.SetColor(ColorNames[i], Colors[i]);
		}
	}
}
