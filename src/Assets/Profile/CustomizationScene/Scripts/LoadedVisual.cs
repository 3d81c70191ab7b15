/*
 * Keeps a part visual alive across scene loads on layer 10. Init parents it under a holder, picks
 * its reference transform by part type and hides it. Load stamps the time and returns its
 * transform.
 */
using UnityEngine;

public class LoadedVisual : MonoBehaviour 
{
	public int PartID;
	public int PartType;
	public Transform Parent;
	
	public float LastLoadedTime = 0;
	
	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(this);
		
		gameObject.SetLayerRecursively(10);
	}

	public void Init(int _partType, int _partID, Transform _holder)
	{
		PartType = _partType;
		
		PartID = _partID;
		// Every part type is reparented; only Parent differs below, and types outside 0–3 leave it
		// unchanged.
		transform.parent = _holder;
		
		switch(_partType)
		{
		case 0:
			Parent = _holder;

			// Type 0 needs a direct child named BCollider, which stays switched off.
			transform.Find("BCollider").gameObject.SetActive(false);
			break;
		case 1:
			Parent = _holder;
			// parent is source
			break;
		case 2:
			Parent = transform;
			// parent is itself
			break;
		case 3:
			Parent = transform;
			// parent is itself
			break;
		}
		
		// Each initialized part starts inactive, and Load does not reactivate it.
		gameObject.SetActive(false);
	}
	
	public Transform Load()
	{
		LastLoadedTime = Time.time;
		
		return transform;
	}
	
}
