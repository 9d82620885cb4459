/*
 * Shows a chapter button as enabled or disabled depending on whether the persistent level data
 * reports its chapter index as unlocked, rechecking from Update while the dirty flag is set.
 */
using UnityEngine;

public class ChapterUnlock : MonoBehaviour
{
    private PersistantLevelDataManager levelData = null;
    private UIElement uiElement = null;

    public int chapterIndex = 0;

	private bool lockedStateDirty = true;

    void Awake()
    {
        uiElement = GetComponent<UIElement>();
        // Needs an object tagged SceneTransferData that holds a PersistantLevelDataManager.
        GameObject levelDataObject = GameObject.FindWithTag("SceneTransferData");
        levelData = levelDataObject.GetComponent<PersistantLevelDataManager>();
		lockedStateDirty = true;
    }

	void Update()
	{
		if (lockedStateDirty)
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
        if (levelData.ChapterUnlocked(chapterIndex))
        {
            uiElement.Enable();
        }
        else
        {
            uiElement.Disable();
        }
    }
}
