using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The script which generates level buttons for a level select screen.
/// </summary>
/// <remarks>
/// Attached to an object with a LevelSelectButtons class. Building the levels select buttons is
/// triggered from the script which initialises the scene, as this prefab is marked as presistant.
/// </remarks>
public class LevelSelectButtons : MonoBehaviour
{
    public Transform levelButtonParent = null; // the parent object to put the level buttons in, for organisation
    public UIDragScroll scroller = null; // a class which scrolls the background UI panel up and down

    public GameObject LevelButtonPrefab = null; // an object with a LevelLauncher class
    public Vector3 levelButtonSpacing = new Vector3(0, -5, 0) ;

    public Vector3 startPosition = Vector3.zero; // the position of the first level button

	public bool startActive = true;

    public string buttonPositionNodeName = "Position";
    public string buttonTextNodeName = "LevelButtonText";
    public string buttonUIElementNodeName = "LevelButton";

    public float colliderBaseWidth = 10.0f;
    public float colliderSizePerCharacter = 3.5f;
    // the total width of the level select menu, with this many level buttons. This calculation is linear,
    // but doesn't compensate for the text width

    private int currentChapter = 0; // the currently selected chapter. Used by reload options

    private GameObject persistantDataObject = null;
    private PersistantLevelDataManager levelData = null;

    /// <summary>
    /// Buttons are made once for chapterLevelCount levels and reused for every chapter; only their
    /// text and target level change.
    /// </summary>
    private List<GameObject> levelButtons = new List<GameObject>(20); // the level buttons which have already been created

    private GameObject test = null;
    private GameObject test2 = null;
    private GameObject test3 = null;

    private void Start()
    {
        persistantDataObject = GameObject.FindWithTag("SceneTransferData");
        levelData = persistantDataObject.GetComponent<PersistantLevelDataManager>();

        GenerateLevelButtons();
        DisplayLevelsFromChapter(currentChapter);

        scroller.GenerateScrollLimit(); // generate the scroll for this number of level buttons
    }

    private void GenerateLevelButtons()
    {
        // generate the inital level buttons, with the number of level buttons per chapter
        int levelCount = levelData.chapterLevelCount;

        Vector3 position = startPosition;

        // calculate the "all the same" type of properties
        for (int i = levelData.FirstLevelSceneIndex(); i < levelData.FirstLevelSceneIndex() + levelCount; i++)
        {
            GenerateLevelButton(i, position);

            // set up the position for the next button
            position += levelButtonSpacing;
        }
    }

    /// <summary>
    /// Generates a level button. To ve used by LevelSelectButtons when building the level button lists.
    /// </summary>
    /// <remarks>
    /// Used by assorted classes with other names for the buttons within the level select button prefabs
    /// </remarks>
    public void GenerateLevelButton(int index, Vector3 position)
    {
        GameObject newObject = Instantiate(LevelButtonPrefab, levelButtonParent.position, levelButtonParent.rotation) as GameObject;
        // The prefab is spawned at the parent and the offset is applied to its "Position" child,
        // not its root.
        newObject.transform.parent = levelButtonParent;

        Transform positionTransform = newObject.transform.FindChildRecursive(buttonPositionNodeName);

        positionTransform.localPosition = position;
		
        newObject.SetActiveRecursively(startActive);

        levelButtons.Add(newObject);
    }

    /// <summary>
    /// Called when the level data is loaded from persistant storage.
	/// </summary>
	/// <remarks>
	/// So that the individual level buttons can be updated again, if this was
	/// called after they were initialised - i.e. becuase the score counter
	/// was switched on.
    /// </remarks>
    public void OnLevelDataLoaded()
    {
        DisplayLevelsFromChapter(currentChapter);
    }

    /// <summary>
    /// Displays the levels from a chapter on the level select buttons.
    /// </summary>
    /// <remarks>
    /// Called by the chapter select buttons, which call one level select button with a different set
    /// </remarks>
    public void DisplayLevelsFromChapter(int chapterIndex)
    {
        currentChapter = chapterIndex;

		//nothing to display until the level data has been set up
		if (levelData == null)
		{
			// levelData is set in Start, which shows this chapter once the buttons exist.
			return;
		}

        // determine what chapter that is, and get the levels from that chapter
        int[] chapterLevels = levelData.GetChapterLevelIndices(chapterIndex);

        // match the levels to the levels in the buttons
        for (int indexOfChapterLevel = 0; indexOfChapterLevel < chapterLevels.Length && indexOfChapterLevel < levelButtons.Count; indexOfChapterLevel++)
        {
            DisplayLevelOnButton(levelButtons[indexOfChapterLevel], chapterLevels[indexOfChapterLevel]);
        }
    }

    /// <summary>
    /// Changes the displayed test on, and launched level by, a button.
    /// </summary>
    /// <remarks>
    /// Called by DisplayLevelsFromChapter when a new chapter is selected
    /// </remarks>
    private void DisplayLevelOnButton(GameObject levelButton, int levelIndex)
    {
        string text = levelData.GetFullLevelName(levelIndex);

        GameObject textObject = levelButton.transform.FindChildRecursive(buttonTextNodeName).gameObject;
        TextMesh textMesh = textObject.GetComponent<TextMesh>();
        textMesh.text = text;

        GameObject uiElementObject = levelButton.transform.FindChildRecursive(buttonUIElementNodeName).gameObject; // the UI element
        LevelLauncher launcher = uiElementObject.GetComponent<LevelLauncher>();
        
		launcher.levelIndex = levelIndex;
        // The launcher rechecks its lock state for the new level index.
        launcher.LockedStateDirty = true;

        int levelMedalCount = levelData.GetMaxLevelMedalCount(levelIndex);
        int medalsEarned = levelData.GetMedalEarnedCount(levelIndex);

        MedalDisplay medals = levelButton.GetComponent<MedalDisplay>();
        medals.SetMaxVisibleMedals(levelMedalCount);
        medals.DisplayMedals(medalsEarned);
    }
}
