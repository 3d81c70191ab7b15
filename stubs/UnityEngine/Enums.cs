// Stand-in for small UnityEngine enums (Unity 4 engine); not the real engine.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum Space { Self }
}
