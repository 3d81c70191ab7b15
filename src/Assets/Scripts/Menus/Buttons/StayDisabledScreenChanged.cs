using UnityEngine;

public class StayDisabledScreenChanged : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void StayDisabled()
    {
        gameObject.SetActive(false);
    }
}
