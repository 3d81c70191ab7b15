// Stand-in for the AntialiasingAsPostEffect image effect of Unity 4's Standard Assets; not the real effect (nothing is rendered).
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour
{
	public float edgeSharpness = 4f;
}
