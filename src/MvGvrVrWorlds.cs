using UnityEngine;

/// <summary>
/// The copies of the same place, with and without furniture, side by side. GoToWorld moves a
/// transform from the world it is in to the same spot in another.
/// </summary>
public class MvGvrVrWorlds : MonoBehaviour
{
	public MvGvrVrWorld[] m_arVrWorlds = new MvGvrVrWorld[0];

	public bool IsUsed()
	{
		return GetWorldWithFurniture() != null && GetWorldWithoutFurniture() != null;
	}

	public MvGvrVrWorld GetWorldFromPos( Vector3 vecPos )
	{
		for( int i = 0; i < m_arVrWorlds.Length; ++i )
		{
			if( m_arVrWorlds[i].Contains( vecPos ) )
			{
				return m_arVrWorlds[i];
			}
		}
		return null;
	}

	public MvGvrVrWorld GetWorldWithFurniture()
	{
		return GetWorld( true );
	}

	public MvGvrVrWorld GetWorldWithoutFurniture()
	{
		return GetWorld( false );
	}

	MvGvrVrWorld GetWorld( bool bHavingFurniture )
	{
		for( int i = 0; i < m_arVrWorlds.Length; ++i )
		{
			if( m_arVrWorlds[i].IsHavingFurniture() == bHavingFurniture )
			{
				return m_arVrWorlds[i];
			}
		}
		return null;
	}

	public void GoToWorld( MvGvrVrWorld vrWorldNew, Transform tr )
	{
		MvGvrVrWorld vrWorldCur = GetWorldFromPos( tr.position );
		if( vrWorldCur == null || vrWorldNew == null )
		{
			return;
		}
		tr.position += vrWorldNew.transform.position - vrWorldCur.transform.position;
	}
}
