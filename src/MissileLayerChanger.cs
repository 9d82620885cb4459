using UnityEngine;

// add to missile, changes damage dealt layer so damaging yourself can be avoided
public class MissileLayerChanger : MonoBehaviour 
{

    // redraging, changes no layer at all to being the same as the missile (missile disabled at this point)
    public LayerMask changeToLayer;

    // if it's not the gameobject that this script is attached to
    public GameObject layerChangeObject;

    // will normally be setup as players 23
    int defaultLayer;
    int changeToLayerIndex;

    // time to change after
    public float changeAfterTime = 0.3f;

	void Awake () 
    {
        changeToLayerIndex = LayerMaskUtility.MaskToIndcies(changeToLayer)[0];

        defaultLayer = gameObject.layer;

        if (layerChangeObject == null)
        {
            layerChangeObject = gameObject;
        }
	}

    void OnEnable()
    {
        // The object stays on its starting layer for changeAfterTime, then takes the new layer.
        Invoke("ChangeLayer", changeAfterTime);

        layerChangeObject.layer = defaultLayer;
    }

    void ChangeLayer()
    {
        layerChangeObject.layer = changeToLayerIndex;
    }

    void OnDisable()
    {
        // Restores the starting layer when disabled so a pooled missile comes back on its default
        // layer; a change still pending from its last flight is dropped.
        CancelInvoke("ChangeLayer");
        if (layerChangeObject != null)
        {
            layerChangeObject.layer = defaultLayer;
        }
    }
}
