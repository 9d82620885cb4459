using UnityEngine;

/// <summary>
/// Make sure that any blockers are on a layer that the corresponding explosion checks.
/// </summary>
public class ExplosionBlocker : MonoBehaviour
{
}
