using UnityEngine;
using MoreMountains.CorgiEngine;

/// <summary>
/// Where the player appears in a scene; a scene change names its destination spawn point.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Puts the player here, facing the way a pending scene change asks for when it forces facing.
    /// </summary>
    public virtual void SpawnPlayer(Character player)
    {
        player.transform.position = transform.position;

        if (ZENDATRAUtils.ExistsInScene<ZENDATRAGameManager>())
        {
            ZENDATRAGameManager gameManager = ZENDATRAGameManager.Instance;
            if (gameManager.isChangingScene && gameManager.pendingSceneChangeInfo.forceFacing)
            {
                player.Face(gameManager.pendingSceneChangeInfo.destinationFacing);
            }
        }
    }
}
