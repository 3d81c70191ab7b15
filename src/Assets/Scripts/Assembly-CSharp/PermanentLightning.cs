/*
 * On enable, reactivates child LightningAnim objects that switched themselves off, and their own
 * OnEnable then resets them.
 */
using UnityEngine;

public class PermanentLightning : MonoBehaviour {
	
	private LightningAnim[] m_lightning;
	
	private void Awake(){
		m_lightning = GetComponentsInChildren<LightningAnim>();
	}
	
	private void Update(){
		
	}
	
	private void OnEnable(){
		for(int i = 0; i < m_lightning.Length; i++){
			if(!m_lightning[i].gameObject.activeSelf){
				m_lightning[i].gameObject.SetActive(true);
			}
		}
	}
}
