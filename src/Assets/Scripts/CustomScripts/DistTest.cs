using UnityEngine;

public class DistTest : MonoBehaviour {
	
	public Transform Target;
	public float Distance;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Target)
		{
			Distance = this.transform.position.DistPointToVector(Target.forward, Target.position);
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(this.transform.position, Vector3.one);
		Gizmos.DrawRay(this.transform.position, this.transform.forward * 5);
	}
}
