using UnityEngine;

/// <summary>
/// Something the player can teleport onto, e.g. a teleport area.
/// </summary>
public interface IMvGvrTeleportItem
{
	GameObject GetGameObject();
}
