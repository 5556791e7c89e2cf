using System.Collections.Generic;
using UnityEngine;

public static class ComponentUtils
{
	/// <summary>
	/// The T components of go and of all its children.
	/// </summary>
	public static List<T> CollectComponents<T>(GameObject go, bool bIncludeInactive) where T : Component
	{
		return new List<T>(go.GetComponentsInChildren<T>(bIncludeInactive));
	}
}
