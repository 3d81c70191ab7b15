/*
 * Opens the URL field with Application.OpenURL when OnClick is invoked.
 */
using UnityEngine;

public class WebLink : MonoBehaviour
{
	public string URL = string.Empty;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnClick()
	{
		Application.OpenURL(URL);
	}
}
