/*
 * Keeps this object alive across scene loads and destroys it once it has no children left.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    private bool destroyWhenChildrenAreDead = true;
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
    private void Update()
    {
        if (transform.childCount == 0 && destroyWhenChildrenAreDead)
        {
            Destroy(gameObject);
        }
    }
}
