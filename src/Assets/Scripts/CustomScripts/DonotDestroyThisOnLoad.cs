using UnityEngine;

public class DonotDestroyThisOnLoad : MonoBehaviour {

	


	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
