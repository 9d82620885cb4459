/*
 * Each public entry point starts a coroutine that clears the menu stack, pops the transition menu
 * and waits for the number of seconds that PopTransitionMenu returns. After the wait, it asks
 * missionControl to load a named or indexed scene, launch the next level, return to base camp or
 * retry. Every path uses both menuManager and missionControl, so both must be assigned.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Fades down and then loads a new scne based on the given string.
/// </summary>
public class EndScreenSceneTransition : MonoBehaviour
{
	public UIMenuManager menuManager;
	public MissionControl missionControl;

	public void StartTransitionToScene(string sceneName)
	{
		StartCoroutine(TransitionToScene(sceneName));
	}

	public void StartTransitionToScene(int sceneIndex)
	{
		StartCoroutine(TransitionToScene(sceneIndex));
	}

	IEnumerator TransitionToScene(string sceneName)
	{
		menuManager.ClearMenuStack(true);
		// The value returned here is used as the wait before loading. A return of 0 still defers
		// the load until the next frame.
		float delayLoad = menuManager.PopTransitionMenu();

		yield return new WaitForSeconds(delayLoad);

		missionControl.LoadLevelByName(sceneName);
	}

	IEnumerator TransitionToScene(int sceneIndex)
	{

		menuManager.ClearMenuStack(true);
		float delayLoad = menuManager.PopTransitionMenu();

		yield return new WaitForSeconds(delayLoad);

		missionControl.LoadLevelByIndex(sceneIndex);
	}

	IEnumerator TransitionToNextLevel()
	{
		menuManager.ClearMenuStack(true);
		float delayLoad = menuManager.PopTransitionMenu();

		yield return new WaitForSeconds(delayLoad);

		missionControl.LaunchNextLevel();
	}

	public void StartTransitionToNextLevel()
	{
		StartCoroutine(TransitionToNextLevel());
	}

	IEnumerator TransitionToBaseCamp()
	{
		menuManager.ClearMenuStack(true);
		float delayLoad = menuManager.PopTransitionMenu();

		yield return new WaitForSeconds(delayLoad);

		missionControl.ReturnToBaseCamp();
	}

	/// <summary>
	/// This method and StartTransitionToCurrentLevel have no access modifier, so they are private.
	/// Other scripts can reach them only by name, for example through SendMessage.
	/// </summary>
	void StartTransitionToBaseCamp()
	{
		StartCoroutine(TransitionToBaseCamp());
	}

	IEnumerator TransitionToCurrentLevel()
	{
		menuManager.ClearMenuStack(true);
		float delayLoad = menuManager.PopTransitionMenu();

		yield return new WaitForSeconds(delayLoad);

		missionControl.Retry();
	}

	void StartTransitionToCurrentLevel()
	{
		StartCoroutine(TransitionToCurrentLevel());
	}
}
