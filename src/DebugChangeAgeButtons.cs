/*
 * Adds inspector buttons for debugging ages: one reveals all layers through the AgeManager
 * instance, and four set AgeManager.Age directly to Present, Bourbon, Egypt or Pompeii.
 */
using UnityEngine;
using MoreMountains.Tools;
using AdvancedInspector;

/// <summary>
/// Simple interface to debug age changes and unmark all layers from being visible.
/// </summary>
public class DebugChangeAgeButtons : MonoBehaviour
{
    [Inspect(100)]
    protected virtual void MakeAllLayersVisible() {
        // Goes through the AgeManager singleton instance, whereas the age switches below set its
        // static Age property.
        PersistentSingleton<AgeManager>.Instance.MakeAllLayersVisible();
    }
    
    [Inspect(101), Spacing(Before = 1)]
    protected virtual void QuickSwitchToPresent() {
        // Sets AgeManager.Age, while the matching buttons on DebugSpawnPoint set
        // AgeManager.EditorAge instead.
        AgeManager.Age = Ages.Present;
    }

    [Inspect(101)]
    protected virtual void QuickSwitchToBourbon() {
        AgeManager.Age = Ages.Bourbon;
    }

    [Inspect(101)]
    protected virtual void QuickSwitchToEgypt() {
        AgeManager.Age = Ages.Egypt;
    }

    [Inspect(101)]
    protected virtual void QuickSwitchToPompeii() {
        AgeManager.Age = Ages.Pompeii;
    }
}
