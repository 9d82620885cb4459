/*
 * Handles an enemy's OnKill message. It moves the listed objects to the first layer of deathLayer,
 * gives the rigidbody an upward velocity kick, counts the kill and disables the listed behaviours.
 * With dramaticDeath set and the body inside the view, it also slows time briefly and either
 * crossfades a camera animation or focuses the camera on the body. Awake looks up all five
 * collaborators by tag, so each tagged object must exist in the scene.
 */
using UnityEngine;

public class CharlieDeath : MonoBehaviour {

    public Rigidbody rigidbodyNode;
    public float upForce;
    public GameObject[] layerChangeObjects;
    public LayerMask deathLayer;
    public Behaviour[] deactivateScripts;
    private StatCounter bodyCounter;
    public bool dramaticDeath;
    public AnimationClip dramaticCameraAnimation;
    public float dramaticSlowTime = 0.13f;
    public float timeScaleTarget = 0.35f;
    public float timeScaleBlendTime = 0.2f;
    private TempFocus cameraTempFocus;
    private Camera cam;
    private Animation cameraAnimation;
    private SlowTimeController slowTimeController;
    public bool nullParentOnDeath;
    
    // Use this for initialization
	void Awake () 
    {
        bodyCounter = GameObject.FindWithTag("BodyCounter").GetComponent<StatCounter>();
        cam = GameObject.FindWithTag("MainCamera").camera;
        cameraAnimation = GameObject.FindWithTag("CameraMovement").animation;
        cameraTempFocus = GameObject.FindWithTag("TempFocus").GetComponent<TempFocus>();
        slowTimeController = GameObject.FindWithTag("UIManager").GetComponent<SlowTimeController>();
	}
    
    void OnKill()
    {
        if(nullParentOnDeath)
        {
            transform.parent = null;
        }
        for(int i = 0; i < layerChangeObjects.Length; i++)
        {
            GameObject layerChangeObject = layerChangeObjects[i];
            // The mask is converted on every iteration, and only its first layer is used.
            layerChangeObject.layer = LayerMaskUtility.MaskToIndcies(deathLayer)[0];
        }
        if(rigidbodyNode != null && !rigidbodyNode.isKinematic)
        {
            // VelocityChange adds upForce straight to the velocity regardless of mass; a kinematic
            // or unassigned rigidbody gets no kick.
            rigidbodyNode.AddForce(transform.up * upForce, ForceMode.VelocityChange);
        }   
        bodyCounter.Increment();

        if (dramaticDeath)
        {
            // Viewport coordinates run from 0 to 1 across the camera, so a border of 0 requires
            // the body to be strictly inside the view. This branch reads rigidbodyNode
            // unconditionally, so dramaticDeath needs it assigned.
            Vector3 screenPosition = cam.WorldToViewportPoint(rigidbodyNode.position);
            const float boarderPercentage = 0;
            if (screenPosition.x > boarderPercentage && screenPosition.x < 1 - boarderPercentage &&
                screenPosition.y > boarderPercentage && screenPosition.y < 1 - boarderPercentage)
            {
                slowTimeController.SetTargetTimeScale(timeScaleTarget, timeScaleBlendTime);
                // The time scale blends toward timeScaleTarget, and SpeedTimeDefault is invoked on
                // the controller after dramaticSlowTime seconds.
                slowTimeController.Invoke("SpeedTimeDefault", dramaticSlowTime);
                if (dramaticCameraAnimation != null)
                {
                    cameraAnimation.CrossFade(dramaticCameraAnimation.name);
                }
                else
                {
                    cameraTempFocus.StartTempFocus(2, 0.4f, new GameObject[] { rigidbodyNode.gameObject });
                }
            }
        }
        for(int i  = 0; i < deactivateScripts.Length; i++)
        {
            deactivateScripts[i].enabled = false;
        }
    }   
}
