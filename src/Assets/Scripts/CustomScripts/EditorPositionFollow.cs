using UnityEngine;

[ExecuteInEditMode]
public class EditorPositionFollow : MonoBehaviour {

	public Transform Target;




	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if(Target != null)
		{
			if(transform.position != Target.position)
				transform.position = Target.position;
		}


	
	}
}
