/*
 * Shows a chapter's name and its earned-over-maximum medal count, such as "3/9", from the
 * persistent level data object. The count refreshes on enable and on the OnLevelDataLoaded
 * message; OnEnable can rely on levelData because Unity runs Awake before it.
 */
using UnityEngine;

public class ChapterMedalCounter : MonoBehaviour
{
	public TextMesh			chapterName;
	public TextMesh			medalCounter;
	public int				chapterNumber;
	PersistantLevelDataManager	levelData;
	
	void Awake ()
	{
		levelData = GameObject.FindWithTag ("SceneTransferData").GetComponent<PersistantLevelDataManager>();
		chapterName.text = levelData.GetChapterName (chapterNumber);
		RefreshMedalCount ();
	}
	
	void OnLevelDataLoaded ()
	{
		RefreshMedalCount ();
	}
	
	void OnEnable ()
	{
		RefreshMedalCount ();
	}
	
	void RefreshMedalCount ()
	{
		DisplayMedalCount (levelData.GetChapterMedalEarnedCount (chapterNumber), levelData.GetChapterMaxMedals (chapterNumber));
	}
	
	void DisplayMedalCount (int count, int max)
	{
		medalCounter.text = count.ToString () + "/" + max.ToString ();
	}
}
