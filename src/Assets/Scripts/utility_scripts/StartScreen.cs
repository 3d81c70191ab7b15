using UnityEngine;

/// <summary>
/// This temporary script is used to push the user into the connection
/// scene without being able to go back to the splash screen.
/// </summary>
public class StartScreen : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Application.LoadLevel("Connection");
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
