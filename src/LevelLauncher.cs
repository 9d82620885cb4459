/*
 * Works as a level button. LaunchLevel starts a transition to scene levelIndex through
 * EndScreenSceneTransition on the UIManager-tagged object. The button's UIElement is enabled or
 * disabled by asking PersistantLevelDataManager whether that level is unlocked. That check runs in
 * Update while lockedStateDirty is true; the flag is set on Awake, OnEnable, or from outside
 * through LockedStateDirty.
 */
using UnityEngine;

public class LevelLauncher : MonoBehaviour 
{
    // link with a button and then test for button click message (LaunchLevel)
    public int levelIndex;

    // may not be visible into the scene, so store a copy here too
    private PersistantLevelDataManager levelData;

    private UIElement uiElement;

    private bool lockedStateDirty = true;

    public bool LockedStateDirty { set { lockedStateDirty = value; } }

    private void LaunchLevel()
    {
        GameObject sceneManager = GameObject.FindWithTag("UIManager");
        EndScreenSceneTransition sceneTransManager = sceneManager.GetComponent<EndScreenSceneTransition>();

        // An index past the last scene falls back to scene 0. For example, with levelCount 5, an
        // index of 7 becomes 0. The field itself is overwritten, so later launches also use 0.
        if (levelIndex >= Application.levelCount)
        {
            levelIndex = 0;
        }

        sceneTransManager.StartTransitionToScene(levelIndex);
    }

	void Awake () 
    {
        uiElement = GetComponent<UIElement>();

        GameObject sceneTransManager = GameObject.FindWithTag("SceneTransferData");
        levelData = sceneTransManager.GetComponent<PersistantLevelDataManager>();

        lockedStateDirty = true;
    }

    void Update()
    {
        if (lockedStateDirty == true)
        {
            UpdateLockedState();
        }
    }

    void OnEnable()
    {
        lockedStateDirty = true;
    }

    public void UpdateLockedState()
    {
        if (levelData.LevelUnlocked(levelIndex) == true)
        {
            uiElement.Enable();
        }
        else
        {
            uiElement.Disable();
        }
    }
}
