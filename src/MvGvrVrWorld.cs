using UnityEngine;

/// <summary>
/// One copy of the walkthrough's place: a box of m_vecSize centred on this transform, with or
/// without furniture.
/// </summary>
public class MvGvrVrWorld : MonoBehaviour
{
	public bool m_bHavingFurniture = true;
	public Vector3 m_vecSize = new Vector3( 100, 100, 100 );

	public bool IsHavingFurniture()
	{
		return m_bHavingFurniture;
	}

	public bool Contains( Vector3 vecPos )
	{
		return new Bounds( transform.position, m_vecSize ).Contains( vecPos );
	}
}
