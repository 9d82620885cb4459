using UnityEngine;

/// <summary>
/// This class receives the signal to pause the game, pause the music, and reactivate both when
/// receiving the reactivate method
/// </summary>
/// <remarks>
/// Attached to UIManagers.prefab. Sent messages from PauseGameController and UI menu.
/// </remarks>
public class PauseGameControl : MonoBehaviour
{
    private float timeScaleWhenPaused = 1.0f;

    /// <summary>
    /// A counter, not a flag, so nested pauses need the same number of unpauses before play
    /// resumes.
    /// </summary>
    private int pauseCounter = 0;
    public bool Paused
    {
        get { return pauseCounter > 0; }
    }

    /// <summary>
    /// Sets the time scale back to normal time when the level starts. Some objects, like the danger arrow
    /// set Time.timeScale to 0 when they start when they shouldn't be active.
    /// </summary>
    void Awake()
    {
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Pauses the game, setting Time.timeScale to 0 and muting the sound.
    /// </summary>
    /// <param name="pause">
    /// If set to <c>true</c> the game is paused, otherwise the game is unpaused.
    /// </param>
    private void Pause(bool pause, bool pauseSound)
    {
        bool previousState = Paused;

        if (pause)
        {
            pauseCounter++;
        }
        else
        {
            pauseCounter--;
        }

        // when the game wasn't paused, and should be, shift into pause
        if ((pauseCounter > 0) && (previousState == false))
        {
            // The time scale in force is saved and restored on unpause, so a slowed scale is not
            // reset to 1.
            timeScaleWhenPaused = Time.timeScale;
            Time.timeScale = 0;

            if (pauseSound)
            {
                AudioListener.pause = true;
            }
        }
        else if ((pauseCounter <= 0) && (previousState == true))
        {
            Time.timeScale = timeScaleWhenPaused;
            // Unpausing always clears the audio pause, even if this pause did not set it.
            AudioListener.pause = false;
        }
    }

    void Update()
    {
        if (Paused)
        {
            // flag the input as already used
            var allInput = InputManager.inputData;
            // While paused, all input is marked processed so gameplay ignores touches meant for
            // the menus.
            for (int i = 0; i < allInput.Count; ++i)
            {
                allInput[i].processed = true;
            }
        }
    }

    /// <summary>
    /// Pauses the game and the sound
    /// </summary>
    private void Pause()
    {
        Pause(true, true);
    }

    private void Pause(bool pauseSound)
    {
        Pause(true, pauseSound);
    }

    /// <summary>
    /// Unpauses the game.
    /// </summary>
    private void Unpause()
    {
        Pause(false, true);
    }
}
