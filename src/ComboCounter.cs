/*
 * Tracks a hit combo and a multiplier for the HUD. Adding a hit or a multiplier starts a combo if
 * none is running, and otherwise extends its timeout. Update counts the timeout down, drives the
 * timeout animation from it and calls FinishCombo when it runs out. FinishCombo pays hits times
 * multiplier into the ScoreCounter when the hits reached comboActivationCount, and otherwise falls
 * through to KillCombo. Each event is sent by name to this object and to every registered
 * listener.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboCounter : MonoBehaviour
{
    public bool useTimeOut = false;
    public float timeOut = 1f;
    public float timeoutAdditionPerHit = 0.2f;
    public int comboActivationCount = 3;
    public SlideOnOff slideOnOff;
    public StatCounter comboCounter;
    public StatCounter multiplyCounter;
    public FastDigits multiplierCount;
    public Animation animationNode;
    public AnimationClip comboHitsGainAnimation;
    public AnimationClip comboMultiGainAnimation;
    public AnimationClip comboTimeoutAnimation;
    public AnimationClip killComboAnimation;
    public AudioClip multiplierAdded;
    public AudioClip comboTallied;
    public AudioClip comboLost;

    /// <summary>
    /// Copied into comboEventListenersList in Awake; RegisterListener and RemoveListener change
    /// only that list, and the list is what messages go to.
    /// </summary>
    public GameObject[] comboEventListeners;
    private List<GameObject> comboEventListenersList = new List<GameObject>();
    
    private bool comboGoing = false;
    public bool ComboGoing
    {
        get { return comboGoing; }
    }

    private Renderer[] hudRenderers;
    [HideInInspector]
    [SerializeField]
    private bool hudRenderersEnabled = true;

    private ScoreCounter scoreCounter;

    public int ComboCount
    {
        get { return comboCounter.Count; }
        private set 
        { 
            comboCounter.Count = value; 
            SendMessage("SlideOn");
        }
    }

    public void RegisterListener(GameObject listener)
    {
        if(!comboEventListenersList.Contains(listener))
        {
            comboEventListenersList.Add(listener);
        }
    }

    public void RemoveListener(GameObject listener)
    {
        if(comboEventListenersList.Contains(listener))
        {
            comboEventListenersList.Remove(listener);
        }
    }

    /// <summary>
    /// Sends to this GameObject first, then to each listener in order; a missing receiver is not an
    /// error.
    /// </summary>
    private void SendListenerMessage(string message, int value)
    {
        SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        for(int i = 0; i < comboEventListenersList.Count; i++)
        {
            comboEventListenersList[i].SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void SetDisplay()
    {
        int count = multiplyCounter.Count;
        // Shows at least 1, so a fresh combo whose multiplier count is 0 still displays 1.
        multiplierCount.SetDigits(Mathf.Max(1, count));
    }

    private bool ComboActivated()
    {
        return comboCounter.Count >= comboActivationCount;
    }

    private void Awake()
    {
        if(comboEventListeners != null)
        {
            comboEventListenersList.AddRange(comboEventListeners);
        }
        scoreCounter = GameObject.FindGameObjectWithTag("ScoreCounter").GetComponent<ScoreCounter>();
        if (comboCounter == null || multiplyCounter == null)
        {
            Debug.LogError(gameObject.name + " " + GetType() + ".Awake(): comboCounter and/or multiplyCounter is null. Please set them in the inspector");
            enabled = false;
        }
        if (slideOnOff == null)
        {
            slideOnOff = GetComponent<SlideOnOff>();
        }
        // Includes inactive children; Update forces each of these renderers to hudRenderersEnabled
        // every frame.
        hudRenderers = animationNode.GetComponentsInChildren<Renderer>(true);
        //for streak
        multiplyCounter.Count = 1;
    }

    public void Reset()
    {
        slideOnOff.ResetAtEndOfOff();
        animationNode.Play(comboTimeoutAnimation.name);
        comboGoing = false;
        timeoutTimer = 0;
        comboPitch = 1;
    }

    float timeoutTimer;

    /// <summary>
    /// Ignored while a combo is running. Otherwise it starts both the timer and the smoothed
    /// animation time at timeOut and zeroes both counters.
    /// </summary>
    public void BeginCombo()
    {
        if(comboGoing == true)
        {
            return;
        }
        slideOnOff.SlideOn();
        blendedTimeoutAnimationTime = timeoutTimer = timeOut;
        timeOutBlendVelocity = 0;
        comboGoing = true;
        hudRenderersEnabled = true;
        animation.Stop();
        comboCounter.Count = 0;
        multiplyCounter.Count = 0;
    }

    public void AddMultiplier()
    {
        AddMultiplier(1);
    }

    public void AddCombo()
    {
        AddCombo(1);
    }

    public void ComboAddition(int addition)
    {
        if (comboGoing == false)
        {
            BeginCombo();
        }
        else
        {
            // Extra time scales with the addition, e.g. AddCombo(2) with 0.2 per hit adds 0.4
            // seconds; AddMultiplier passes 0 and so adds none.
            AddComboTime(timeoutAdditionPerHit * addition);
        }
    }

    public void AddComboTime(float additionComboTime)
    {
        if(comboGoing)
        {
            timeoutTimer += additionComboTime;
            // The cap keeps the timeout animation time (clip length minus timer) from going below
            // zero.
            if(timeoutTimer > comboTimeoutAnimation.length)
            {
                timeoutTimer = comboTimeoutAnimation.length;
            }
        }
    }

    public void AddCombo(int addition)
    {
        // A zero addition still counts as one hit.
        if(addition == 0)
        {
            addition = 1;
        }
        // Runs before the count is added, so the hit that starts a combo is counted after
        // BeginCombo has zeroed the counters.
        ComboAddition(addition);
        comboCounter.AddCount(addition);
        animationNode.Stop(comboHitsGainAnimation.name);
        animationNode.Play(comboHitsGainAnimation.name);
        SetDisplay();
        SendListenerMessage("OnAddCombo", comboCounter.Count);
    }

    private float comboPitch = 1;

    public void AddMultiplier(int addition)
    {
        ComboAddition(0);
        animationNode.Stop(comboMultiGainAnimation.name);
        animationNode.Play(comboMultiGainAnimation.name);
        multiplyCounter.AddCount(addition);
        SetDisplay();
        if (audio)
        {
            audio.clip = multiplierAdded;
            // Pitch rises by 0.1 per multiplier and is capped at 2, e.g. the tenth multiplier
            // plays at 2. Reset, KillCombo and FinishCombo return it to 1.
            comboPitch += 0.1f;
            audio.pitch = Mathf.Min(2, comboPitch);
            audio.Play();
        }
        SendListenerMessage("OnAddMultiplier", multiplyCounter.Count);
    }

    public void KillCombo()
    {
        if (!comboGoing)
        {
            return;
        }
        timeoutTimer = 0;
        comboPitch = 1;
        comboGoing = false;
        animation.Play();
        animationNode.Play(killComboAnimation.name);
        comboCounter.SetCountIgnoreText(0);
        multiplyCounter.SetCountIgnoreText(1);
        if (audio)
        {
            audio.clip = comboLost;
            audio.pitch = 1;
            audio.Play();
        }
        SendListenerMessage("OnKillCombo", comboCounter.Count);
    }

    public void FinishCombo()
    {
        if (!comboGoing)
        {
            return;
        }
        timeoutTimer = 0;
        comboPitch = 1;
        CancelInvoke();
        // With no hits there is nothing to tally, so the combo is treated as lost.
        if (comboCounter.Count <= 0)
        {
            KillCombo();
            return;
        }
        if(ComboActivated())
        {
            comboGoing = false;
            // The multiplier counts as at least 1, e.g. 5 hits with multiplier 3 score 15, and 5
            // hits with multiplier 0 score 5.
            int totalCombo = comboCounter.Count * Mathf.Max(1, multiplyCounter.Count);
            comboCounter.SetCountIgnoreText(0);
            multiplyCounter.SetCountIgnoreText(1);
            if (scoreCounter != null)
            {
                // The delay returned by the slide-off is passed on as the delay of the queued
                // score.
                float startDelay = slideOnOff.SlideOff();
                scoreCounter.QueueDelayedScore(totalCombo, startDelay);
                if (audio)
                {
                    audio.clip = comboTallied;
                    audio.pitch = 1;
                    audio.Play();
                }
            }
            else
            {
                Debug.LogError(GetType().Name + ".FinishCombo(): No body counter to add combo to.");
            }
            SendListenerMessage("OnFinishCombo", comboCounter.Count);
        }
        else
        {
            // Fewer hits than comboActivationCount lose the combo without scoring.
            KillCombo();
        }
    }

    public void Update()
    {
        // With no HUD renderers Update stops here, so the timer never counts down and no combo
        // ends by timeout.
        if (hudRenderers == null || hudRenderers.Length == 0)
        {
            return;
        }
        for (int i = 0; i < hudRenderers.Length; i++)
        {
            Renderer hudRenderer = hudRenderers[i];
            if (hudRenderer != null)
            {
                hudRenderer.enabled = hudRenderersEnabled;
            }
        }
        timeoutTimer -= Time.deltaTime;
        // Once the timer reaches zero it is held there and the running combo is finished. That
        // clears comboGoing, so this runs once per combo.
        if(timeoutTimer < 0)
        {
            timeoutTimer = 0;
            if (comboGoing)
            {
                FinishCombo();
            }
        }
        // SmoothDamp over 0.05 seconds eases the displayed time toward the timer, so a timeout
        // extension does not make the animation jump.
        blendedTimeoutAnimationTime = Mathf.SmoothDamp(blendedTimeoutAnimationTime, timeoutTimer, ref timeOutBlendVelocity, 0.05f);
        // The clip is scrubbed against the timer: a full timer shows the clip's start and an empty
        // one shows its end.
        animationNode[comboTimeoutAnimation.name].time = comboTimeoutAnimation.length - blendedTimeoutAnimationTime;
    }

    private float blendedTimeoutAnimationTime;
    private float timeOutBlendVelocity;

}
