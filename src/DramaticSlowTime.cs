/*
 * After delay seconds, slows game time and points the camera at the focus objects, then has the
 * SlowTimeController restore default speed after dramaticSlowTime. Nothing happens when
 * focusObjects is empty.
 */
using UnityEngine;

public class DramaticSlowTime : MonoBehaviour
{
    public GameObject[] focusObjects;
    public bool dramaticDeath;
    public AnimationClip dramaticCameraAnimation;
    public float delay = 0;
    public float dramaticSlowTime = 0.7f;
    public float timeScaleTarget = 0.35f;
    public float timeScaleBlendTime = 0.2f;
    private TempFocus cameraTempFocus;
    private Animation cameraAnimation;
    private SlowTimeController slowTimeController;

    private void Awake()
    {
        cameraAnimation = GameObject.FindWithTag("CameraMovement").animation;
        cameraTempFocus = GameObject.FindWithTag("TempFocus").GetComponent<TempFocus>();
    }

    private void Start()
    {
        Invoke("SlowTime", delay);
    }

    private void SlowTime()
    {
        slowTimeController = FindObjectOfType(typeof(SlowTimeController)) as SlowTimeController;
        if (focusObjects != null && focusObjects.Length > 0)
        {
            cameraTempFocus.StartTempFocus(2f, 0.4f, focusObjects);
            slowTimeController.SetTargetTimeScale(timeScaleTarget, timeScaleBlendTime);
            // This is scheduled on the controller rather than here, and Invoke counts scaled time.
            // At a 0.35 time scale, the 0.7 second default lasts about two real seconds.
            slowTimeController.Invoke("SpeedTimeDefault", dramaticSlowTime);
            if (dramaticCameraAnimation != null)
            {
                cameraAnimation.CrossFade(dramaticCameraAnimation.name);
            }
        }
    }
}
