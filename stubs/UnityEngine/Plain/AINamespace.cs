// Stand-in for Unity's UnityEngine.AI namespace: src only has `using UnityEngine.AI;` and uses no
// type from it (no NavMeshAgent), so the namespace just has to exist.
namespace UnityEngine.AI
{
	internal static class AINamespacePlaceholder
	{
	}
}
