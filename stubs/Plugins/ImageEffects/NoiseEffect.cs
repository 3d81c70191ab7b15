// Stand-in for the NoiseEffect image effect of Unity 4's Standard Assets; not the real effect (nothing is rendered).
using UnityEngine;

public class NoiseEffect : MonoBehaviour
{
}
