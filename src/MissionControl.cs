using UnityEngine;
using System.Collections;

/// <summary>
/// A class which does most of the scene control tasks for the game.
/// </summary>
/// <remarks>
/// Attached to UIManagers.prefab.
/// </remarks>
public class MissionControl : MonoBehaviour
{
    /// <summary>
    /// A null nextLevel means "go to level select", an empty one means "next scene by build index".
    /// </summary>
    public string baseCamp = null; // the level name of the starting scene. Called when returning to base camp.
    public string nextLevel = null; // the level name of the next voyage. Called when the next level is selected
    // by name. If nextLevel is empty the next level is loaded by index
    public UIMenu levelSelect = null; // the level select menu. Called when the next level is selected and nextLevel
    // is unset.

    public void Retry()
    {
        StartCoroutine(LoadLevel(Application.loadedLevelName));
    }

    IEnumerator LoadLevel(string levelName)
    {
        AsyncOperation reload = Application.LoadLevelAsync(levelName);

        yield return reload;
    }

    IEnumerator LoadLevel(int sceneIndex)
    {
        AsyncOperation reload = Application.LoadLevelAsync(sceneIndex);

        yield return reload;
    }

    public void LaunchNextLevel()
    {
        if (nextLevel != null)
        {
            if (nextLevel != string.Empty)
            {
                StartCoroutine(LoadLevel(nextLevel));
            }
            else if (Application.loadedLevel + 1 >= Application.levelCount)
            {
                ReturnToBaseCamp();
            }
            else
            {
                StartCoroutine(LoadLevel(Application.loadedLevel + 1));
            }
        }
        else if (levelSelect != null)
        {
            // The level select menu is reached through the UIMenu on this object; without one,
            // nothing happens.
            UIMenu menu = GetComponent<UIMenu>();
            if (menu != null && menu.currentMenuManager != null)
            {
                menu.currentMenuManager.TransitionToMenu(levelSelect, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop);
            }
        }
    }

    public void LoadLevelByIndex(int sceneIndex)
    {
        StartCoroutine(LoadLevel(sceneIndex));
    }

    public void LoadLevelByName(string sceneName)
    {
        StartCoroutine(LoadLevel(sceneName));
    }

    public void ReturnToBaseCamp()
    {
        StartCoroutine(LoadLevel(baseCamp));
    }
}
