/*
 * Spawns a pooled close-shave award at the player's position plus messageOffset when a danger
 * bullet enters this trigger. This happens only while the cover controller's IgnoreCollision is
 * set and its IgnoreCollisionTime is below closeShaveTimeThreshold.
 */
using UnityEngine;

public class CloseShaveAward : MonoBehaviour
{
    public GameObject closeShaveAward;
    public LayerMask dangerBulletLayer = 0;
    public float closeShaveTimeThreshold = 0.3f;
    public Vector3 messageOffset = Vector3.zero;

    private PlayerCoverController coverController;
    private Transform dynamicBin;

    private void Awake()
    {
        coverController = GetComponent<PlayerCoverController>();
        dynamicBin = GameObject.FindWithTag("DynamicBin").transform;
    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        // The layer tested is the parent's, not the collider's own, so a bullet collider counts
        // only under a parent on dangerBulletLayer; the null check skips unparented colliders.
        if (otherCollider.gameObject.transform.parent != null && LayerMaskUtility.Contains(dangerBulletLayer, otherCollider.gameObject.transform.parent.gameObject.layer)
            && coverController.IgnoreCollision && coverController.IgnoreCollisionTime < closeShaveTimeThreshold)
        {
            GameObject awardInstance = ObjectPoolManager.InstantiatePooled(closeShaveAward, transform.position + messageOffset, Quaternion.identity);
            awardInstance.transform.parent = dynamicBin;
        }
    }
}
