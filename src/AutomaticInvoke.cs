/*
 * Fires an optional InvokerComponent at each of Unity's Awake, Start, OnEnable and OnDisable
 * callbacks; unset slots are skipped.
 */
using UnityEngine;

public class AutomaticInvoke : MonoBehaviour
{
    public InvokerComponent onStart, onAwake, onEnabled, onDisabled;

    void Awake()
    {
        if (onAwake != null)
            onAwake.Fire();
    }

    void Start()
    {
        if (onStart != null)
            onStart.Fire();
    }

    void OnEnable()
    {
        if (onEnabled != null)
            onEnabled.Fire();
    }

    void OnDisable()
    {
        if (onDisabled != null)
            onDisabled.Fire();
    }
}
