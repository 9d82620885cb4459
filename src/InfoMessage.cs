/*
 * Shows upper-cased messages by enabling pre-made TextMesh objects keyed by their text, falling
 * back to a single editable TextMesh. The panel slides in and out through SlideOnOff. QueueDisplay
 * shows a message at once when the panel is off screen and queues it otherwise. Update shows one
 * queued message per frame once the panel is off screen again, always with automatic slide-off.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoMessage : MonoBehaviour
{
    public TextMesh textObject;
    public TextMesh[] cachedMessages;

    private TextMesh currentTextMesh;

    public SlideOnOff slideOnOff;

    public Renderer backgroundRenderer;

    Dictionary<string, TextMesh> cachedMessagedMap = new Dictionary<string, TextMesh>(10);

    Queue<KeyValuePair<string, bool>> queuedMessages = new Queue<KeyValuePair<string, bool>>();
    
    void Awake()
    {
        textObject.renderer.enabled = false;

        for (int i = 0; i < cachedMessages.Length; i++)
        {
            TextMesh tm = cachedMessages[i];
            // Keys are the texts as authored, while Display upper-cases its input, so a cached
            // text must be upper case to match; "RESCUE" matches Display("Rescue").
            cachedMessagedMap[tm.text] = tm;
            tm.renderer.enabled = false;
        }
    }

    public float GetFullDisplayTime()
    {
        return slideOnOff.GetSlideOnLength() + slideOnOff.GetSlideOffLength(); 
    }

    public void QueueDisplay(string message, bool background)
    {
        if (!slideOnOff.OnScreen())
        {
            Display(message, true, background);
        }
        else
        {
            queuedMessages.Enqueue(new KeyValuePair<string, bool>(message, background));
        }
    }

    public float Display(string message, bool autoSlideOff, bool background)
    {
        return Display(message, autoSlideOff, 0f, background);
    }

    public float Display(string message, bool autoSlideOff, float additionalDisplayTime, bool background)
    {
        message = message.ToUpper();

        // The message already on screen is ignored and 0 is returned. This assumes currentTextMesh
        // is set whenever the panel is on screen.
        if (slideOnOff.OnScreen() && message == currentTextMesh.text)
        {
            return 0f;
        }

        backgroundRenderer.enabled = background;

        if (currentTextMesh != null)
        {
            currentTextMesh.renderer.enabled = false;
        }

        if (cachedMessagedMap.ContainsKey(message))
        {
            currentTextMesh = cachedMessagedMap[message];
        }
        else
        {
            // An uncached message is still shown through the fallback TextMesh after the error is
            // logged.
            Debug.LogError("Info Message is not cached. Text: " + message);
            textObject.text = message;
            currentTextMesh = textObject;
        }

        if (currentTextMesh != null)
        {
            currentTextMesh.renderer.enabled = true;
        }

        slideOnOff.automaticSlideOff = autoSlideOff;
        slideOnOff.additionalOnTime = additionalDisplayTime;

        // Returns the slide-on duration reported by SlideOnOff.
        return slideOnOff.SlideOn();
    }

    public float HideMessage(string message)
    {
        message = message.ToUpper();

        // Hides only when the named message is the one currently shown, returning the slide-off
        // duration; otherwise it returns 0.
        if (slideOnOff.OnScreen() && currentTextMesh.text == message)
        {
           return slideOnOff.SlideOff();
        }

        return 0f;
    }

    public float ForceHideMessage()
    {
        if (!slideOnOff.OnScreen())
        {
            return 0f;
        }

        return slideOnOff.SlideOff();
    }

    void Update()
    {
        // Runs at most one queued message per frame and only while off screen, so queued messages
        // appear one after another in order.
        if (queuedMessages.Count > 0 && !slideOnOff.OnScreen())
        {
            KeyValuePair<string, bool> queuedMessage = queuedMessages.Dequeue();
            Display(queuedMessage.Key, true, queuedMessage.Value);
        }
    }
}
