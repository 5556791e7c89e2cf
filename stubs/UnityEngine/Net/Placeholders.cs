// Stand-in for Unity's UnityEngine.Networking namespace: src only has `using UnityEngine.Networking;`
// and calls nothing in it, so the namespace just has to exist.
namespace UnityEngine.Networking
{
	internal static class NetworkingNamespacePlaceholder
	{
	}
}
