/*
 * Exposes a parameterless method that advances to the next age unless a game is loading.
 */
using UnityEngine;
using MoreMountains.Tools;

public class AgeSwitchMethodContainer : MonoBehaviour 
{
	   
    public void AgeSwitch()
    {
        if (!ZENDATRAGameManager.Instance.isLoadingGame)
        {
            AgeManager.Instance.NextAge();
        }
    }
}
