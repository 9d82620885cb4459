using UnityEngine;

/// <summary>
/// When the game loses focus, activates the pause menu.
/// </summary>
/// <remarks>
/// Attached to PauseGameControl.
/// </remarks>
public class AutoPauseOnFocusLost : MonoBehaviour
{
    public UIMenuManager menuManager = null; // the menu system to navigate
    public UIMenu pauseMenu = null; // the menu to show when leaving

    private void OnApplicationFocus(bool focus)
    {
        // Push keeps the menu that was showing, so popping the pause menu returns to it.
        if (focus == false)
        {
            menuManager.TransitionToMenu(pauseMenu, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Push);
        }
    }
}
