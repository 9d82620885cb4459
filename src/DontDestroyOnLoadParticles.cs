/*
 * Keeps the first instance alive across scene loads and immediately destroys any later duplicate
 * in Awake.
 */
using UnityEngine;

public class DontDestroyOnLoadParticles : MonoBehaviour
{
    private static DontDestroyOnLoadParticles instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

}
