using UnityEngine;

// on destroy destroy the other objects
public class LinkedDestroy : MonoBehaviour
{
    // these will be destroyed too
    public GameObject[] objectsToDestroy;

    /// <summary>
    /// Destroying this object also destroys each linked object; null entries are skipped.
    /// </summary>
    void OnDestroy()
    {
        if (objectsToDestroy == null)
            return;

        for (int i = 0; i < objectsToDestroy.Length; ++i)
        {
            GameObject destroyMe = objectsToDestroy[i];

            if (destroyMe == null)
                continue;

            Object.Destroy(destroyMe);
        }
    }
}
