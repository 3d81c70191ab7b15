/*
 * Pressing T starts a coroutine that raises a counter once per frame until it reaches 10.
 */
using UnityEngine;
using System.Collections;

public class CoroutineTest : MonoBehaviour {

	int m_testing;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.T))
		{
			print("Start Testing");
			StartCoroutine( "Test" );
			print("This is printed immediately");
		}
	
	}

	IEnumerator Test()
	{
		print("Testing Started");
		// m_testing is never reset, so after the first run later presses go straight to
		// completion.
		while (m_testing < 10)
		{
			m_testing++;
			Debug.Log("Testing! " + m_testing);
			yield return null;

		}
		
		Debug.Log("Testing Completed");
	}
}
