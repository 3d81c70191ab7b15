/*
 * Each frame, draws debug lines for a ray cast from one unit ahead of the object along its forward
 * axis. The cast is made against all colliders, against the single RayCollider, or it collects
 * every hit within Range.
 */
using UnityEngine;

// Use this for debugging purpose only
public class DebugForwardRaycast : MonoBehaviour
{
	public bool All = false;
	public Collider RayCollider;
	public float Range = 20;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Ray normalizes its direction, so the factor of 10 does not change the ray's length.
		Ray ray = new Ray(this.transform.position + this.transform.forward, this.transform.forward * 10.0f);
		
		if(!All)
		{
			RaycastHit hit;
			// Without RayCollider, Physics.Raycast has no distance limit; Range only sets the
			// length of the miss line.
			if(!RayCollider)
			{
				if (Physics.Raycast(ray, out hit))
				{
					Debug.DrawLine(ray.origin, hit.point, Color.magenta);
					Debug.DrawLine(hit.point, hit.point + hit.normal * 2, Color.cyan);
				}
				else
					Debug.DrawLine(ray.origin, ray.origin + ray.direction * Range, Color.magenta);
			}
			else
			{
				if(RayCollider.Raycast(ray, out hit, Range))
				{
					Debug.DrawLine(ray.origin, hit.point, Color.magenta);
					Debug.DrawLine(hit.point, hit.point + hit.normal * 2, Color.cyan);
				}
				else
					Debug.DrawLine(ray.origin, ray.origin + ray.direction * Range, Color.magenta);
			}
		}
		else
		{
			RaycastHit[] hits = Physics.RaycastAll(ray, Range);
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * Range, Color.magenta);
			
			for(int i = 0; i < hits.Length; i++)
			{
				Debug.DrawLine(hits[i].point - this.transform.up, hits[i].point + this.transform.up);
			}
		}
	}
}
