using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Closes the builder window and shows the saved design in the playground instead of the edited one.
/// </summary>
public class CloseMonsterBuilder : MonoBehaviour
{
    public Toggle buildWindowToggler;

    public void CloseBuilder()
    {
        if (buildWindowToggler)
            buildWindowToggler.isOn = false;

        BuilderManager.instance.destroyCurrentMonster();
        BuilderMonsterSlot.ReloadSpawnedMonster(MM_Manager.instance.GetActiveMonsterSlot());
    }
}
