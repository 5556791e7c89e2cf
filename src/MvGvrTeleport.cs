using UnityEngine;

/// <summary>
/// Scene singleton that moves the player. Teleport targets are selectable only while teleport is
/// allowed; the input activators allow and disallow it.
/// </summary>
public class MvGvrTeleport : MonoBehaviour
{
	static MvGvrTeleport m_instance = null;

	/// <summary>
	/// Parents of the teleport areas and of the other moving objects that GameTestGoogleVR moves
	/// between the worlds together with the player.
	/// </summary>
	public Transform m_trTeleportAreas;
	public Transform m_trCommonNonStatics;

	bool m_bTeleportAllowed = false;
	IMvGvrTeleportItem m_teleportItemSelected = null;

	public static MvGvrTeleport Instance()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public bool IsTeleportAllowed()
	{
		return m_bTeleportAllowed;
	}

	public void AllowTeleport()
	{
		m_bTeleportAllowed = true;
	}

	public void DisAllowTeleport()
	{
		m_bTeleportAllowed = false;
	}

	public void SetTeleportAllowance( int nBoolAllow )
	{
		m_bTeleportAllowed = nBoolAllow != 0;
	}

	public void UnselectTeleport()
	{
		m_teleportItemSelected = null;
	}

	/// <summary>
	/// Records an undo entry back to where the player stands, then teleports.
	/// </summary>
	public void TeleportTo( Vector3 vecTeleportTo, IMvGvrTeleportItem teleportItem )
	{
		MvGvrActionManager.Instance().AddAction( new MvGvrActionTeleport( MvGvrPlayer.Instance().transform.position, teleportItem ) );
		DoTeleport( vecTeleportTo, teleportItem );
	}

	/// <summary>
	/// Moves the player's feet to the position. Records no undo entry, so undo can replay it.
	/// </summary>
	public void DoTeleport( Vector3 vecTeleportTo, IMvGvrTeleportItem teleportItem )
	{
		MvGvrPlayer.Instance().transform.position = vecTeleportTo;
		m_teleportItemSelected = teleportItem;
	}

	public Transform GetTeleportAreas()
	{
		return m_trTeleportAreas;
	}

	public Transform GetCommonNonStatics()
	{
		return m_trCommonNonStatics;
	}
}
