/*
 * Shows a sliding help popup after spawnDelay, lets it be dismissed once slide-on plus reading
 * time has passed, and hides it by moving its hierarchy to the "Disabled" layer. Start disables
 * the button and, for a real delay, hides the object until SpawnSlideOnPopup restores its layer.
 * SpawnSlideOnPopup schedules EnableButton and an optional automatic Dismiss. Dismiss slides off
 * and then calls KillMe. Without a button, any recorded input requests dismissal, and that request
 * is remembered until dismissal is allowed.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour
{
    public SlideOnOff slideOnOff;
    public UIButton button;
    public float spawnDelay;
    public float additionalReadTime = 1f;
    public float autoDismissTime = 2f;
    public bool autoDismiss;

    bool dismissable;
    bool dismiss;

    int layer;
         
    void Start()
    {
        if (button != null)
        {
            button.enabled = false;
        }
        Invoke("SpawnSlideOnPopup", spawnDelay);

        layer = gameObject.layer;
        // Delays of 0.001 s or less count as none, and the popup keeps its own layer.
        if (spawnDelay > 0.001f)
        {
            gameObject.SetLayerRecursively(LayerMask.NameToLayer("Disabled"));
        }
    }

    void SpawnSlideOnPopup()
    {
        float slideOnDelay = slideOnOff.SlideOn();
        // With a 0.5 s slide-on, 1 s of reading time and 2 s of auto-dismiss time, the button is
        // enabled at 1.5 s and Dismiss runs at 3.5 s.
        Invoke("EnableButton", slideOnDelay + additionalReadTime);
        if (autoDismiss)
        {
            Invoke("Dismiss", slideOnDelay + additionalReadTime + autoDismissTime);
        }

        if (spawnDelay > 0.001f)
        {
            gameObject.SetLayerRecursively(layer);
        }
    }

    void OnLevelWasLoaded(int levelIndex)
    {
        DismissImediatly();
    }

    void EnableButton()
    { 
        dismissable = true;
        if(button != null)
        {
            button.enabled = true;
        }
    }
    
    void DismissImediatly()
    {
        // With no argument, every pending Invoke on this behaviour is cancelled, including a
        // spawn, enable or dismiss that has not run yet.
        CancelInvoke();

        gameObject.SetLayerRecursively(LayerMask.NameToLayer("Disabled"));
        slideOnOff.ResetAtEndOfOff();

        if (button != null)
        {
            button.enabled = false;
        }

        Invoke("KillMe", 0.1f);

        dismissable = false;
    }

    void Dismiss()
    { 
        // Removes a pending automatic dismiss so a manual dismiss is not followed by a second
        // slide-off.
        CancelInvoke("Dismiss");

        float offDelay = slideOnOff.SlideOff();
        if (button != null)
        {
            button.enabled = false;
        }
        Invoke("KillMe", offDelay);


        dismissable = false;
    }

    void KillMe()
    {
        gameObject.SetLayerRecursively(LayerMask.NameToLayer("Disabled"));
    }

    void Update()
    {
        if (button == null)
        {
            // The dismiss flag latches, so input that arrives before the popup is dismissable
            // still dismisses it once EnableButton has run; clearing dismissable in Dismiss stops
            // it from running twice.
            if (InputManager.inputData.Count > 0 || dismiss)
            {
                dismiss = true;
                if (dismissable)
                {
                    Dismiss();
                }
            }
        }
    }
}
