using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers materials from renderers on the object and its children, and enlarges each of those
/// renderers by 1% as a side effect.
/// </summary>
public class MaterialUtils 
{

	public static List< Material > CollectMaterials( GameObject go )
	{
		List< Material > arMaterial = new List< Material >();
        // The children search below also returns the object's own renderers; it skips them.
        Renderer[] arMR = go.GetComponents<Renderer>(); ;
		Material[] aMaterial = null;
        if (arMR != null)
        {
            foreach (var mr in arMR)   // those where the script is attached
            {
                mr.transform.localScale = mr.transform.localScale * 1.01f; // this moves arrows etc to the foreground
                // Renderer.materials gives per-renderer instances, so editing the returned
                // materials affects only this object.
                aMaterial = mr.materials;
                if (aMaterial != null)
                {
                    foreach (var m in aMaterial)
                    {
                        arMaterial.Add(m);
                    }
                }
            }
        }


        arMR = go.GetComponentsInChildren<Renderer>();  // these are attached via the modelPosition script
        aMaterial = null;
        if (arMR != null)
        {
            foreach (var mr in arMR)   // those where the script is attached
            {
                if (mr.gameObject == go) continue;
                mr.transform.localScale = mr.transform.localScale * 1.01f; // this moves arrows etc to the foreground
                aMaterial = mr.materials;
                if (aMaterial != null)
                {
                    foreach (var m in aMaterial)
                    {
                        arMaterial.Add(m);
                    }
                }
            }
        }
		
        return arMaterial;
	}
}
