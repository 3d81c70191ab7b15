/*
 * Plays the accept or cancel sound effect on request through serialized AudioSource fields, doing
 * nothing for a sound whose source is left unassigned.
 */
using UnityEngine;

public class MenuAudioManager : MonoBehaviour {

	public AudioSource Music;
	public AudioSource AcceptSound;
	public AudioSource CancelSound;
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Accept()
	{
		if(AcceptSound!= null)
		{
			AcceptSound.Play();
		}
	}
	public void Cancel()
	{
		if(CancelSound!= null)
		{
			CancelSound.Play();
		}
	}
	
	void OnLevelWasLoaded(int level) 
	{
		if(Application.loadedLevelName == "Menus")
		{
			
		}
		else if(Application.loadedLevelName == "GamePlay")
		{
			
		}
	}	
}
