/*
 * Keeps per-level data from the LevelData components under this object and per-player save data
 * (SaveData highscores plus unlock flags). It maps scene indices to chapters and answers UI
 * queries for names, headings, medals, scores and ranks. Only the first instance to run Awake
 * becomes the static singleton; other instances skip setup, Game Center subscriptions and loading.
 * LoadLevelData resets every entry, reads the player's score file and the shared unlock file, then
 * messages listener objects; SaveLevelData writes both files back. Game Center results arrive
 * through event callbacks into a per-leaderboard cache that rank and chapter-score queries read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PersistantLevelDataManager : MonoBehaviour
{
	#region Public Data

	/// <summary>
	/// Its length sets how many chapters GetLocalTotalScore sums over, and GetChapterName indexes
	/// it by chapter number.
	/// </summary>
	public string[] chapterNames;
	/// <summary>
	/// Divisor in GetChapterIndex and the stride of every chapter's scene range.
	/// </summary>
	public int chapterLevelCount = 16;
	/// <summary>
	/// Scenes below this index are menu scenes and are always unlocked; chapter 0 starts here.
	/// </summary>
	public int firstLevelSceneIndex = 2;
	public int sceneIndexStart = 1;
	/// <summary>
	/// Appended after the prefix and the three-digit chapter number when ResetLevelData builds each
	/// level's leaderboard ID.
	/// </summary>
	public string scoreLeaderboardSuffix;

	public string chapterLeaderboardNamePrefix = "chapter_";
	/// <summary>
	/// Target of the total-score report, and on iOSLite the ID returned for every level.
	/// </summary>
	public string overallLeaderboardID = "overall_hero_rating";

	public bool debugLevelData = false;

	#endregion

	#region Inner Class(s)

	/// <summary>
	/// One persisted record per scene, saved by SaveScores as two floats: the best score and
	/// whether any score has been stored.
	/// </summary>
	[Serializable]
	public class SaveData
	{
		public int sceneIndex;
		public int highscore;
		public bool highscoreSet;

		public SaveData(){}

		/// <summary>
		/// A sceneIndex of 0 becomes int.MaxValue, so the entry matches no scene lookup until
		/// ResetLevelData assigns its real index.
		/// </summary>
		public void Initialise()
		{	
			if(sceneIndex == 0)
			{
				sceneIndex = int.MaxValue;
			}
			
			highscore = 0;
			highscoreSet = false;
		}
	}
	#endregion

	#region Private vars
	#endregion

	#region Public Functions
	// Returns the LevelScene Indices of all Levels in a single chapter
	public int[] GetChapterLevelIndices(int chapterIndex)
	{
		int[] list = new int[chapterLevelCount];
		for(int i=0; i<list.Length; i++)
		{
			// Example: chapter 1 with 16 levels per chapter and first level 2 yields scenes 18
			// through 33.
			list[i] = chapterIndex * chapterLevelCount + firstLevelSceneIndex + i;
		}
		return list;
	}


	public string GetFullLevelName(int levelIndex)
	{
		// SceneIndex is the entry's position after Awake sorts the children by name, so the lookup
		// depends on that order.
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetFullLevelName() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return "Placeholder";
		}
		
		return data.displayName;
	}

	public bool ChapterUnlocked(int chapterIndex)
	{
		// Picks the chapter's first level: chapter 1 with the defaults gives 2 + 16 = 18, whose
		// state in turn depends on the flag of scene 17.
		int levelIndex = firstLevelSceneIndex + (chapterIndex * chapterLevelCount);
		return LevelUnlocked(levelIndex); 
	}

	public bool LevelUnlocked(int levelIndex)
	{
		// unlockAll and testingUnlockables are private fields with fixed initial values, so these
		// shortcuts depend only on those values and the build type.
		if(unlockAll)
		{
			return true;
		}
		
		// if in testing unlockables mode, don't unlock e'rything.
		if(Debug.isDebugBuild && !testingUnlockables)
		{
			return true;
		}
		
		// Menu scenes and the first level report unlocked without any lookup.
		if(levelIndex <= firstLevelSceneIndex)
			return true;

		// A level counts as unlocked when the previous scene's LevelData has its unlocked flag
		// set: LevelUnlocked(5) reads scene 4. If the previous scene has no data, the level is
		// locked.
		levelIndex--;
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			return false;
		}
		
		return data.unlocked;
	}

	public int GetMaxLevelMedalCount(int levelIndex)
	{
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return 0;
		}

		// Each award value is one medal that can be earned, so the array length is the medal
		// count.
		return data.medalAwardValues.Length;
	}

	public int GetMedalEarnedCount(LevelData level, int score)
	{
		if(level == null)
		{
			return 0;
		}
		
		// Count the amount of medals are beaten by the current score.
		int earnedMedalCount = 0;
		for(int i=0; i < level.medalAwardValues.Length; i++)
		{
			// A medal counts only when the score strictly exceeds its threshold: thresholds 100,
			// 200 and 300 with a score of 200 give 1 medal.
			if(score > level.medalAwardValues[i])
			{
				earnedMedalCount++;
			}
		}
		return earnedMedalCount;
	}

	/// <summary>
	/// Takes an explicit score instead of the stored highscore; an unknown level gives 0.
	/// </summary>
	public int GetMedalEarnedCount(int levelIndex, int score)
	{
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return 0;
		}

		return GetMedalEarnedCount(data, score);
	}

	public string GetHeadingTopText(int levelIndex)
	{
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		// Order of preference: the level's own non-empty heading, then the chapter name on a
		// chapter's last level, then the default mission text.
		if( data != null)
		{
			if(data.tallyScreenHeadingTop != string.Empty)
				return data.tallyScreenHeadingTop;
		}
		
		if(IsLastLevelOfChapter(levelIndex))
		{
			return GetChapterNameByLevelIndex(levelIndex);
		}

		return missionHeadingTopDefault;
	}

	public string GetHeadingBottomText(int levelIndex)
	{
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data != null)
		{
			if(data.tallyScreenHeadingBottom != string.Empty)
				return data.tallyScreenHeadingBottom;
		}
		
		// Same fallback order as the top text, with the chapter-complete default in place of the
		// chapter name.
		if(IsLastLevelOfChapter(levelIndex))
		{
			return chapterHeadingBottomDefault;
		}
		
		return missionHeadingBottomDefault;
	}


	/// <summary>
	/// Uses the stored highscore and needs both a SaveData and a LevelData entry for the scene; if
	/// either is missing the result is 0.
	/// </summary>
	public int GetMedalEarnedCount(int levelIndex)
	{
		SaveData data = Array.Find<SaveData>(scores, entry => entry.sceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			return 0;
		}
		
		LevelData l_data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( l_data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return 0;
		}

		return GetMedalEarnedCount(l_data, data.highscore);
	}

	public string GetScoreLeaderboardID(int levelIndex)
	{
		// On iOSLite every level reports against the single overall leaderboard.
		if (Platforms.platform == Platform.iOSLite)
		{
			return overallLeaderboardID;
		}

		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetScoreLeaderboardID() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return string.Empty;
		}

		// Built in ResetLevelData from the chapter number, so all levels in one chapter share this
		// ID.
		return data.ScoreLeaderboardID;
	}

	public int GetHighscore(int levelIndex)
	{
		SaveData data = Array.Find<SaveData>(scores, entry => entry.sceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetHighscore() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			return 0;
		}
		return data.highscore;
	}

	public void UnlockLevel(int levelIndex)
	{
		LevelData data = Array.Find<LevelData>(levelData, entry => entry.SceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetScoreLeaderboardID() No LevelData found for LevelIndex " + levelIndex + ".");
			}
			return;
		}
		
		// Changes only the in-memory flag; it reaches disk when SaveLevelData runs SaveUnlocks.
		data.unlocked = true;
	}

	public void SetHighscore(int levelIndex, int newScore)
	{
		SaveData data = Array.Find<SaveData>(scores, entry => entry.sceneIndex == levelIndex);
		if( data == null)
		{
			if(debugLevelData)
			{
				Debug.LogWarning(gameObject.name + " " + this.GetType().Name + ".GetMedalEarnedCount() No SaveData found for LevelIndex " + levelIndex + ".");
			}
			return;
		}
		
		// only save highscores which are higher than the saved ones.
		if(data.highscore < newScore || !data.highscoreSet)
		{
			// The first score for a level is stored whatever its value, because highscoreSet is
			// still false; later scores replace it only when strictly higher.
			data.highscore = newScore;
			data.highscoreSet = true;
		}
	}

	public bool IsLastLevelOfChapter(int levelIndex)
	{
		// Compares this level's chapter with the next one's: with first level 2 and 16 per
		// chapter, scene 17 is in chapter 0 and scene 18 in chapter 1, so 17 is a last level.
		return (GetChapterIndex(levelIndex) != GetChapterIndex(levelIndex+1));
	}

	public int GetChapterScoreForLevel(int levelIndex)
	{
		return GetChapterScore(levelIndex);
	}

	public int GetChapterScore(int levelIndex)
	{
		// Takes the larger of the cached Game Center value for the chapter's leaderboard and the
		// sum of local highscores; with nothing cached, the online part is 0.
		int onlineScore = GetOnlineChapterScore(levelIndex);
		int localScore = GetLocalChapterScore(levelIndex);
		if(onlineScore > localScore)
		{
			return onlineScore;
		}
		return localScore;
	}
	
	public int GetChapterRankForLevel(int levelIndex, out string rankFormatted)
	{
		// The rank comes from the cache filled by OnScoresForPlayerIDLoaded. When the leaderboard
		// has no entry, the result is -1 and the status text depends on whether Game Center is
		// available and the player is authenticated.
		if(chapterRankings.ContainsKey(GetScoreLeaderboardID(levelIndex)))
		{
			rankFormatted = chapterRankings[GetScoreLeaderboardID(levelIndex)].rank.ToString();
			return chapterRankings[GetScoreLeaderboardID(levelIndex)].rank;
		}
		else
		{
			if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
			{
				rankFormatted = rankingNotRankedText;
			}
			else
			{
				rankFormatted = rankingOfflineText;
			}
		}
		
		return -1;
	}
	
	private void RetrieveOnlineScores()
	{
		// The cache is emptied before the request, so rank queries report not ranked or offline
		// until the asynchronous results arrive. Only the leaderboard of the currently loaded
		// scene is requested.
		chapterRankings.Clear();

		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
		{
			GameCenterBinding.retrieveScoresForPlayerId(GameCenterBinding.playerIdentifier(), GetScoreLeaderboardID(Application.loadedLevel));
		}
	}
	#endregion

	#region Protected vars
	#endregion

	#region Private Functions

	// retrieve the ranking once a level has been loaded.
	private void OnLevelWasLoaded(int levelIndex)
	{
		// Copies that are not the singleton do nothing here.
		if(levelDataManagerInstance != this && levelDataManagerInstance != null)
		{
			return;
		}
		RetrieveOnlineScores();
	}
	
	private void OnScoresForPlayerIDFailed(string error)
	{
		if(debugLevelData)
		{
			Debug.Log("OnScoresForPlayerIDFailed " + error);
		}
	}
	private void OnScoresForPlayerIDLoaded(List<GameCenterScore> gameCenterScores)
	{
		// Entries are keyed by leaderboard category; an existing entry is replaced only by a score
		// with a later date.
		if(gameCenterScores != null && gameCenterScores.Count > 0)
		{
			foreach(GameCenterScore score in gameCenterScores)
			{
				if(debugLevelData)
				{
					Debug.Log(score.ToString());
				}
				if(chapterRankings.ContainsKey(score.category))
				{
					// only accept the score if it's newer than the one we have.
					if(chapterRankings[score.category].date < score.date )
					{
						chapterRankings[score.category] = score;
					}
				}
				else
				{
					chapterRankings[score.category] = score;
				}
			}
		}
	}
	
	/// <summary>
	/// A finished report can change the player's rank, so the cache is refreshed.
	/// </summary>
	private void OnScoreReportFinished(string category)
	{
		// re-retrieve the online scores on score entry report.
		RetrieveOnlineScores();
	}

	void OnEnable()
	{
		// Only the singleton, or any object while none is set, subscribes. Unity runs Awake before
		// OnEnable on the same object, so the first instance is already registered here.
		if(levelDataManagerInstance != this && levelDataManagerInstance != null)
		{
			return;
		}

		GameCenterManager.scoresForPlayerIdLoaded += OnScoresForPlayerIDLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed += OnScoresForPlayerIDFailed;
		GameCenterManager.reportScoreFinished += OnScoreReportFinished;
	}
	
	private void OnDisable()
	{
		// Mirrors OnEnable, so handlers are removed only from the object that added them.
		if(levelDataManagerInstance != this && levelDataManagerInstance != null)
		{
			return;
		}

		GameCenterManager.scoresForPlayerIdLoaded -= OnScoresForPlayerIDLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed -= OnScoresForPlayerIDFailed;
		GameCenterManager.reportScoreFinished -= OnScoreReportFinished;

	}

	void Awake()
	{
		if(levelDataManagerInstance != this && levelDataManagerInstance != null)
		{
			return;
		}
		
		// sort the filenames to insure they're always in a defined order.
		levelData = GetComponentsInChildren<LevelData>();
		Debug.Log("Level data length: " + levelData.Length);
		// Name order decides each entry's SceneIndex in ResetLevelData, so renaming or reordering
		// LevelData children changes which scene each describes.
		Array.Sort<LevelData>(levelData, delegate(LevelData data1, LevelData data2) {return data1.gameObject.name.CompareTo(data2.gameObject.name);});
		
		// The reset runs before the singleton is assigned; LoadLevelData later refuses to run on
		// anything but the singleton.
		ResetLevelData();

		levelDataManagerInstance = this;
		
		// The ScoreReporter must be on this same object; SubmitOnlineScore calls it.
		scoreReporter = GetComponent<ScoreReporter>();
		
	}

	private void ResetLevelData()
	{
		// Initialise all save game data.
		for(int i=0; i < levelData.Length; i++)
		{
			levelData[i].Initialise();
			// The scene index equals the sorted position. The leaderboard ID is the prefix, the
			// chapter number padded to three digits, then the suffix: scene 20 with the defaults
			// is chapter 1, giving chapter_001 plus the suffix. Menu scenes fall into chapter 0
			// because (0 - 2) / 16 truncates to 0.
			levelData[i].SceneIndex = i;

			// make the menu scenes unlocked.
			if( i < firstLevelSceneIndex )
			{
				levelData[i].unlocked = true;
			}

			// auto-set the score leaderboard names according to the chapter.
			levelData[i].ScoreLeaderboardID = chapterLeaderboardNamePrefix + GetChapterIndex(i).ToString("D3") + scoreLeaderboardSuffix;
				
			// reset in-game scores too.
			scores[i].Initialise();
			// scores is indexed with the same i as levelData, so it must have at least as many
			// entries as there are LevelData children.
			scores[i].sceneIndex = i;
		}
	}

	private void OnAuthenticationChanged(string currentPlayerIdentifier)
	{
		// Loads the new player's data first, then refreshes the online ranks.
		LoadLevelData(currentPlayerIdentifier);
		RetrieveOnlineScores();
	}

	public void SubmitOnlineScore(int levelIndex)
	{
		// The chapter total goes to the chapter leaderboard only on iOSFull; the overall total,
		// tagged with level index -1, is reported on every platform.
		int chapterScore = GetLocalChapterScore(levelIndex);
		int totalScore = GetLocalTotalScore();

		if (Platforms.platform == Platform.iOSFull)
		{
			scoreReporter.ReportScore(levelIndex, chapterScore, GetScoreLeaderboardID(levelIndex));
		}

		scoreReporter.ReportScore(-1, totalScore,	overallLeaderboardID);
	}

	private int GetLocalChapterScore(int levelIndex)
	{
		int chapterIndex	= GetChapterIndex(levelIndex);

		// Example: for level 20, the chapter is (20 - 2) / 16 = 1, so scenes 18 to 33 are summed.
		// Scenes without SaveData add 0.
		int firstIndex		= firstLevelSceneIndex + (chapterIndex * chapterLevelCount);
		int lastIndex		= firstIndex + chapterLevelCount - 1;

		int chapterScore	= 0;

		for(int i=firstIndex; i<=lastIndex; i++)
		{
			chapterScore	+= GetHighscore(i);
		}

		return chapterScore;
	}

	private int GetLocalTotalScore()
	{
		int	totalScore		= 0;
		// With three chapter names and the defaults this is 2 + 48 - 1 = 49, so scenes 2 through
		// 49 are summed.
		int lastIndex		= firstLevelSceneIndex + (chapterNames.Length * chapterLevelCount) - 1;

		for(int i = firstLevelSceneIndex; i<=lastIndex; i++)
		{
			totalScore		+= GetHighscore(i);
		}

		return totalScore;
	}

	private int GetOnlineChapterScore(int levelIndex)
	{
		int score = 0;
		if(chapterRankings.ContainsKey(GetScoreLeaderboardID(levelIndex)))
		{
			// The cached score's value, or 0 when the leaderboard has no entry.
			score = chapterRankings[GetScoreLeaderboardID(levelIndex)].value;
		}
		return score;
	}
	
	private void SaveUnlocks()
	{
		string saveFileName = unlockedFileName;
		
		if(debugLevelData)
		{
			Debug.Log("saving file " + saveFileName);
		}
		
		List<bool> unlocks = new List<bool>();
		for(int i = 0; i < levelData.Length; i++)
		{
			// Writes one bool per LevelData in sorted order; LoadUnlocks relies on the same count
			// and order.
			unlocks.Add(levelData[i].unlocked);
		}
		
		// CRC is enabled for the write so that fileCRCValid can check the file on load.
		EasySave.crcCheckOn = true;
		bool[] unlockList = unlocks.ToArray();
		EasySave.save(unlockList, saveFileName, EasySave.Mode.Overwrite);
	}
	
	private void LoadUnlocks()
	{
		string saveFileName = unlockedFileName;

		if(debugLevelData)
		{
			Debug.Log("try loading file " + saveFileName);
		}

		bool fileLoad = true;

		// When the CRC check fails, the unlock flags stay as ResetLevelData left them.
		if( !EasySave.fileCRCValid(saveFileName) )
		{
			if(debugLevelData)
			{
				Debug.Log("crc for file invalid " + saveFileName);
			}
			fileLoad = false;
		}
		
		if(fileLoad)
		{
			if(debugLevelData)
			{
				Debug.Log("loading file " + saveFileName);
			}

			EasySave.encryptionOn = false;
			EasySave.encryptionPassword = "ENCRYPTION_PASSWORD";

			try
			{
				bool[] unlocks = EasySave.loadBoolArray(saveFileName);

				int unlockDataIndex = 0;
				int indicesPerLevel = 1;
				//has the level save data format changed, if so, data will mismatch and it will not be loaded.
				if(levelData.Length * indicesPerLevel != unlocks.Length)
				{
					Debug.LogWarning(this.GetType().Name + ".LoadUnlocks(): Data format mismatch, data will not be loaded.");
					return;
				}


				// Reached only when the stored count equals the LevelData count. On a mismatch the
				// method returns, the flags keep their reset values and the file is not deleted.
				for(int i = 0; i < levelData.Length; i++)
				{
					levelData[i].unlocked = unlocks[unlockDataIndex];
					unlockDataIndex++;	
				}
			}
			// if any errors are encountered while loading, the corrupt file will be deleted.
			catch(System.Exception)
			{
				Debug.Log("failed to load, deleting file " + saveFileName);
				EasySave.deleteFile(saveFileName);
			}
		}
	}
	
	private void SaveScores()
	{
		string saveFileName = saveFileNamePostFix;
		
		if(loadedPlayerIdentifier != null && loadedPlayerIdentifier != string.Empty)
		{
			MD5.MD5 md5 = new MD5.MD5();
			md5.Value = loadedPlayerIdentifier;
			// The MD5 fingerprint of the player identifier is put in front of the postfix, so each
			// player has a separate score file; a null or empty identifier uses the bare postfix.
			saveFileName = md5.FingerPrint + saveFileNamePostFix;
		}
		
		if(debugLevelData)
		{
			Debug.Log("saving file " + saveFileName);
		}
		
		List<float> scoreList = new List<float>();
		for(int i = 0; i < scores.Length; i++)
		{
			SaveData scoreData = scores[i];
			
			// Two floats per entry, the highscore followed by 1 or 0 for highscoreSet; LoadScores
			// expects exactly this layout.
			scoreList.Add(scoreData.highscore);
			
			if(scoreData.highscoreSet)
			{
				scoreList.Add(1.0f);
			}
			else
			{
				scoreList.Add(0.0f);
			}
		}
		
		EasySave.crcCheckOn = true;
		float[] scoreArray = scoreList.ToArray();
		EasySave.save(scoreArray, saveFileName, EasySave.Mode.Overwrite);
	}
	
	private void LoadScores(string currentPlayerIdentifier)
	{
		// Recorded before any file check, so a failed or absent load still counts as loaded, and a
		// repeat LoadLevelData with the same identifier is skipped.
		loadedPlayerIdentifier = currentPlayerIdentifier;
		
		// look for a local save file with the current player's identifier
		string saveFileName = saveFileNamePostFix;
		if(currentPlayerIdentifier != null && currentPlayerIdentifier != string.Empty)
		{
			MD5.MD5 md5 = new MD5.MD5();
			md5.Value = currentPlayerIdentifier; 
			saveFileName = md5.FingerPrint + saveFileNamePostFix;
		}

		if(debugLevelData)
		{
			Debug.Log("try loading file " + saveFileName);
		}

		bool fileLoad = true;
		
		if(!EasySave.fileCRCValid(saveFileName))
		{
			if(debugLevelData)
			{
				Debug.Log("crc for file invalid " + saveFileName);
			}
			fileLoad = false;
		}

		if(fileLoad)
		{
			if(debugLevelData)
			{
				Debug.Log("loading file " + saveFileName);
			}
			EasySave.encryptionOn = false;
			EasySave.encryptionPassword = "ENCRYPTION_PASSWORD";
			
			try
			{
				float[] scoreValues = EasySave.loadFloatArray(saveFileName);

				int scoreIndex = 0;

				int indicesPerLevel = 2;
				//has the level save data format changed, if so, data will mismatch and it will not be loaded.
				if(scores.Length * indicesPerLevel != scoreValues.Length)
				{
					Debug.LogWarning(this.GetType().Name + ".LoadLevelData(): Data format mismatch, data will not be loaded.");
					return;
				}

				for(int i = 0; i < scores.Length; i++)
				{
					// Casting the float back to int truncates toward zero.
					scores[i].highscore = (int)scoreValues[scoreIndex];
					scoreIndex++;
					
					// Any value other than exactly 1 reads as not set.
					scores[i].highscoreSet = scoreValues[scoreIndex] == 1.0f;
					scoreIndex++;
				}
			}
			// if any errors are encountered while loading, the corrupt file will be deleted.
			catch(System.Exception)
			{
				Debug.Log("failed to load, deleting file " + saveFileName);
				EasySave.deleteFile(saveFileName);
			}
		}
	}
	
	public void SaveLevelData()
	{
		// Scores go to the file named for the currently loaded player; unlocks go to the one
		// shared unlock file.
		SaveScores();
		SaveUnlocks();
	}

	public void LoadLevelData(string currentPlayerIdentifier)
	{
		// Only the singleton loads; calls on other instances are ignored.
		if(levelDataManagerInstance != this)
		{
			if(debugLevelData)
			{
				Debug.Log("incorrect level data object terminating load " + currentPlayerIdentifier);
			}
			return;
		}
		
		// loadedPlayerIdentifier starts as the text "invalid", so the first call with any other
		// identifier, including null, goes ahead.
		if(currentPlayerIdentifier == loadedPlayerIdentifier)
		{
			if(debugLevelData)
			{
				Debug.Log("already loaded level data for player, terminating load " + currentPlayerIdentifier);
			}
			return;
		}
		
		// Resetting first means data that is absent from, or rejected in, the files falls back to
		// defaults instead of the previous player's values.
		ResetLevelData();
		LoadScores(currentPlayerIdentifier);
		LoadUnlocks();
		
		// some scripts require awake, start or update functions to be run,
		// however are not enabled until checkpoint enable behaviours sets it.
		// so we'll have to send them fake update calls after the level data is loaded.
		
		if(levelDataLoadedListeners != null)
		{
			for(int i=0; i<levelDataLoadedListeners.Length; i++)
			{
				GameObject obj = levelDataLoadedListeners[i];
				if(obj != null)
				{
					// The previous active state is restored after the message, so listeners that
					// were inactive stay inactive.
					bool wasActive = obj.active;
					obj.active = true;
					obj.SendMessage("OnLevelDataLoaded");
					obj.active = wasActive;
				}
			}
		}
		
	}
	
	public int FirstLevelSceneIndex()
	{
		return firstLevelSceneIndex;
	}

	#endregion

	#region Private vars
	/////////////////////////////////////////////
	// Level data save / load
	#region Serialised data
	// save data is in here for programmer convenience, it doesn't need to be in the editor.
	public bool clearSaveAndUnlockData = false;
	#endregion
	// level data retrieved in the editor is stored here, once in the game all data is created at run time.
	private LevelData[] levelData;
	public SaveData[] scores = new SaveData[60];

	public GameObject[] levelDataLoadedListeners;
	
	private string loadedPlayerIdentifier = "invalid";
	private Dictionary<string, GameCenterScore> chapterRankings = new Dictionary<string, GameCenterScore>();

	private ScoreReporter scoreReporter;
		
	public string missionHeadingTopDefault = "MISSISON";
	public string missionHeadingBottomDefault = "ACCOMPLISHED";
	public string chapterHeadingBottomDefault = "COMPLETE";

	public string rankingOfflineText = "OFFLINE";
	public string rankingNotRankedText = "NOT RANKED";
	
	public string unlockedFileName = "unlocked.file";
	public string saveFileNamePostFix = "savedata.file";
	
	private bool unlockAll = false;
	private bool testingUnlockables = true;
	
	//singleton reference
	private static PersistantLevelDataManager levelDataManagerInstance = null;

	#endregion

	public int GetChapterMaxMedals(int chapterNumber)
	{
		int max = 0;

		// Sums the medal thresholds over the chapter's scene range; levels without LevelData add
		// 0.
		for(int levelIndex = (chapterNumber * chapterLevelCount) + firstLevelSceneIndex; levelIndex < (chapterNumber * chapterLevelCount) + firstLevelSceneIndex + chapterLevelCount; levelIndex++)
		{
			max += GetMaxLevelMedalCount(levelIndex);
		}

		return max;
	}

	public string GetChapterNameByLevelIndex(int levelIndex)
	{
		return GetChapterName(GetChapterIndex(levelIndex));
	}

	public string GetChapterName(int chapterIndex)
	{
		// Returns empty for a null array or an index past the end.
		if (chapterNames == null || chapterIndex >= chapterNames.Length)
		{
			return string.Empty;
		}

		return chapterNames[chapterIndex];
	}

	public int GetChapterMedalEarnedCount(int chapterNumber)
	{
		int sum = 0;
		
		for(int levelIndex = (chapterNumber * chapterLevelCount) + firstLevelSceneIndex; levelIndex < (chapterNumber * chapterLevelCount) + firstLevelSceneIndex + chapterLevelCount; levelIndex++)
		{
			// Counts medals from stored highscores, level by level, through the SaveData-based
			// overload.
			sum += GetMedalEarnedCount(levelIndex);
		}
		
		return sum;
	}

	public LevelData GetLevelData(int sceneIndex)
	{
		// Returns null when no entry has that scene index.
		return Array.Find<LevelData>(levelData, data => data.SceneIndex == sceneIndex);
	}

	private int GetChapterIndex(int levelIndex)
	{
		// Integer division truncates toward zero: with the defaults, scene 33 gives 31 / 16 = 1
		// and scene 34 gives 32 / 16 = 2.
		return (levelIndex - firstLevelSceneIndex) / chapterLevelCount;
	}

	private void Update()
	{
		// An Inspector toggle: it resets the in-memory data once and clears itself. Files stay
		// untouched until the next save.
		if(clearSaveAndUnlockData)
		{
			clearSaveAndUnlockData = false;
			ResetLevelData();
		}
	}
}
