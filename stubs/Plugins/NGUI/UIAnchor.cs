// Stand-in for NGUI 2.x UIAnchor (Tasharen Entertainment); not the real NGUI.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
