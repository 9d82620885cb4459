/*
 * Shows earned medals by toggling renderers. Each slot has a filled renderer and an optional empty
 * placeholder, kept in opposite states. SetMaxVisibleMedals hides the slots past a limit.
 * DisplayMedals sets the shown count at once, while DisplayMedalsUpdate reveals newly earned
 * medals one at a time through Invoke, spaced 0.3 s apart, each with its slot animation and a
 * sound at rising pitch.
 */
using UnityEngine;
using System.Collections.Generic;

// this should ideally be initialised after level data manager has loaded
public class MedalDisplay : MonoBehaviour 
{
	// an array of medals, bronse, silver, gold etc
	public Renderer[] medalRenderers;
    public Renderer[] emptyMedalRenderers;
    public Animation[] medalAniamtion;
    public BlinkerParameters blinkerParameters;
    public float pitchIncrement = 0.1f;

    /// <summary>
    /// Medals shown or already scheduled; DisplayMedalsUpdate only schedules slots at or past this
    /// count.
    /// </summary>
    private int displayed;
    /// <summary>
    /// Medals actually revealed so far; it is also the slot that DisplayMedalsDelayed fills next.
    /// </summary>
    private int actuallyDisplayed;

    /// <summary>
    /// Shared schedule offset: each scheduled reveal adds 0.3 s and Update counts it down, so a
    /// second call made soon after queues behind the pending reveals.
    /// </summary>
    private float delayedDisplayDelay;

    private List<Renderer> blinkerTargets = new List<Renderer>(3);
    private int maxVisibleMedals;

    void Awake()
    {
        for (int i = 0; i < medalRenderers.Length; ++i)
        {
            medalRenderers[i].enabled = false;
        }

        for (int i = 0; i < emptyMedalRenderers.Length; ++i)
        {
            emptyMedalRenderers[i].enabled = true;
        }

        // At 0, both display methods clamp every count to nothing until SetMaxVisibleMedals is
        // called.
        maxVisibleMedals = 0;
    }

    public void SetMaxVisibleMedals(int count)
    {
        maxVisibleMedals = count;

        for (int i=count; i < medalRenderers.Length; ++i)
        {
            medalRenderers[i].enabled = false;
            if (emptyMedalRenderers != null && emptyMedalRenderers.Length > i)
            {
                emptyMedalRenderers[i].enabled = false;
            }
        }
    }

	// display n amount of medals
	public void DisplayMedals(int count)
	{
        if (count > maxVisibleMedals)
            count = maxVisibleMedals;

        // Loops stop at the smaller of the renderer count and the visible limit.
        int actualMaxVisibleMedals = medalRenderers.Length;

        if (actualMaxVisibleMedals > maxVisibleMedals)
            actualMaxVisibleMedals = maxVisibleMedals;

		for (int i = 0; i < actualMaxVisibleMedals; ++i)
        {
            medalRenderers[i].enabled = false;

            if (emptyMedalRenderers != null && emptyMedalRenderers.Length > i)
            {
                emptyMedalRenderers[i].enabled = true;
            }
        }

		for (int i = 0; i < actualMaxVisibleMedals && i < count; ++i)
        {
            medalRenderers[i].enabled = true;

            if (emptyMedalRenderers != null && emptyMedalRenderers.Length > i)
            {
                emptyMedalRenderers[i].enabled = false;
            }
        }

		actuallyDisplayed = displayed = count;
	}

    // use this to flash in new medals
    public void DisplayMedalsUpdate(int count)
    {
        if (count > maxVisibleMedals)
            count = maxVisibleMedals;

        // Nothing new to reveal; shrinking the count never hides medals here.
        if (displayed >= count)
            return;

        blinkerTargets.Clear();

        // For example, with displayed 1, count 3 and a delay of 0, reveals are invoked at 0 s and
        // 0.3 s for slots 1 and 2, and the delay becomes 0.6 before decaying each frame.
        for (int i = displayed; i < count; ++i)
        {
            Invoke("DisplayMedalsDelayed", delayedDisplayDelay);
            delayedDisplayDelay += 0.3f;
        }

        displayed = count;
    }

    void DisplayMedalsDelayed()
    {
        // Invoked calls carry no index, so slot order comes from actuallyDisplayed advancing once
        // per call.
        int medalIndex = actuallyDisplayed;
        medalRenderers[medalIndex].enabled = true;

        if (emptyMedalRenderers != null && emptyMedalRenderers.Length > medalIndex)
        {
            emptyMedalRenderers[medalIndex].enabled = false;
        }

        if (medalAniamtion.Length > medalIndex && medalAniamtion != null)
        {
            medalAniamtion[medalIndex].Play();
        }

        if (audio != null)
        {
            // For example, with pitchIncrement 0.1, the medal in slot 2 plays at pitch 1.2.
            audio.pitch = 1.0f + (actuallyDisplayed * pitchIncrement);
            audio.Play();
        }

        ++actuallyDisplayed;
    }

    void Update()
    {
        if (delayedDisplayDelay > 0.0f)
            delayedDisplayDelay -= Time.deltaTime;
    }
}
