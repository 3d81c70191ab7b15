/*
 * At start, assigns Textures[i] to the texture property TextureNames[i] on this renderer's own
 * material instance.
 */
using UnityEngine;

public class MaterialInstanceTexture : MonoBehaviour {

	public string[] TextureNames = new string[] {
		"_MainTex"
	};
	
	public Texture[] Textures;
	
	void Start () {
	
		for(int i = 0; i < TextureNames.Length; i++){
			renderer.material.SetTexture(TextureNames[i], Textures[i]);
		}
	}
}
