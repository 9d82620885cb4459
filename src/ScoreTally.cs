using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This object adds all the scores on the panorama so that they
/// are displayed even while the panorama is still moving off-screen.
/// The total is just for confirmation of the score to the player, and
/// adds no extra functionality.
/// </summary>
/// <remarks>
/// The game should set the high score when it reaches the EnterRanking()
/// function in this class; it's only changed after that.
///
/// This class can be configured so that multiple scores are displayed
/// and compared. Just comment out the uninitialised class variables
/// </remarks>
public class ScoreTally : MonoBehaviour
{
    public StatCounter scoreCounter = null; // the counter for the level's score
    public MedalDisplay medalDisplay = null; // the result thresholds, against which the result is compared

    // medal scoring
    private PersistantLevelDataManager levelData = null; // the medal count, used by medalDisplay to show medals
    private GameObject persistantObject = null; // the game object with the persistant level data manager

    public TextMesh headingTop = null; // the top heading text of the level ranking panel: "Rescue Mission..."
    public TextMesh headingBottom = null; // the bottom heading text of the level ranking panel: "...Completed"

    private int totalScore = 0; // the total score earnt, counted with scoreCounter
    public FastDigits totalScoreGUI = null; // the total score obtained, separated from the other scores, if another score is present

    private int highscore = 0; // the player's high score from playing that level before
    public TextMesh highscoreGUI = null; // the level highscore gui object
    public BlinkerParameters highscoreBlinkerParameters = null; // for the flashing effect to alert the player to a new high score

    private int chapterScore = 0; // the total accumulated score for the chapter, including this level score
    public TextMesh chapterNameGUI = null;
    public TextMesh chapterScoreGUI = null;
    public BlinkerParameters chapterScoreBlinkerParameters = null;

    public TextMesh chapterRankingGUI = null;
    public BlinkerParameters chapterRankingBlinkerParameters = null;

    public AudioClip newHighScoreSound = null; // played when a new high score is earnt
    public UIElement[] enableElements;

    private bool hurryTally = false;
    private bool tallyEnded = false;

    private int minMedals = 0;

    private int chapterRank = -1;

    public float startTallyDelay = 0.5f; // the time to wait before starting the score tally
    public float itemTallyTime = 0.3f; // the time for the the tallying of this score item to take in seconds
    public float betweenItemTallyDelay = 0.2f; // the time to leave empty between items

    public float tallySpeed = 0.25f; // the speed at which the item ticks up, compared to realTime

    void TallyScore()
    {
        hurryTally = false;

        persistantObject = GameObject.FindWithTag("SceneTransferData");
        levelData = persistantObject.GetComponent<PersistantLevelDataManager>();

        // these calls are based only on the level, so they're safe to call at enter, even if wackyness ensues
        headingTop.text = levelData.GetHeadingTopText(Application.loadedLevel);
        headingBottom.text = levelData.GetHeadingBottomText(Application.loadedLevel);

        medalDisplay.SetMaxVisibleMedals(levelData.GetMaxLevelMedalCount(Application.loadedLevel));

        // Medals already earned are a floor, so the tally never shows fewer than the player had
        // before.
        minMedals = levelData.GetMedalEarnedCount(Application.loadedLevel);

        medalDisplay.DisplayMedals(minMedals);

        // the highscore should be updated and displayed immediately, to differentiate
        // whether it's been changed
        highscore = levelData.GetHighscore(Application.loadedLevel);

        totalScore = scoreCounter.Count;

        highscoreGUI.text = highscore.ToString();
        totalScoreGUI.SetDigits(0);

        chapterScore = levelData.GetChapterScoreForLevel(Application.loadedLevel);
        string rankingText = string.Empty;
        chapterRank = levelData.GetChapterRankForLevel(Application.loadedLevel, out rankingText);

        chapterNameGUI.text = levelData.GetChapterNameByLevelIndex(Application.loadedLevel);
        chapterScoreGUI.text = chapterScore.ToString();
        chapterRankingGUI.text = rankingText;

        // The score is stored at the start, before the animation, so skipping the tally does not
        // lose it.
        levelData.SetHighscore(Application.loadedLevel, totalScore);
        levelData.UnlockLevel(Application.loadedLevel);
        levelData.SubmitOnlineScore(Application.loadedLevel);

        // start the tallying process

        StopAllCoroutines();

        StartCoroutine(AnimateScoreValues());
    }

    IEnumerator AnimateScoreValues()
    {
        float tallyTime = itemTallyTime;

        yield return new WaitForSeconds(startTallyDelay);

        int animatiedScore = 0;

        if (hurryTally == false)
        {
            yield return new WaitForSeconds(0.3f);
        }

        float timer = 0.0f;
        float inverseTallyTime = 1.0f / tallyTime;

        // increment up the score during this time (using Time.time so it can be paused
        // while the game UI is paused
        while (timer < tallyTime)
        {
            // Time.deltaTime stops at timeScale 0, so the tally pauses with the game; with
            // tallySpeed 0.25 and itemTallyTime 0.3 it takes 1.2 s.
            timer += Time.deltaTime * tallySpeed;

            if (hurryTally == true)
            {
                // Input during the tally adds two seconds of progress per second, finishing it far
                // sooner.
                timer += Time.deltaTime * 2.0f;
            }

            float lerp = timer * inverseTallyTime;

            int lastAnimatedScore = animatiedScore;

            // SmoothStep eases in and out; lerp can pass 1 on the last frame, where SmoothStep
            // clamps it to the total.
            animatiedScore = (int)Mathf.SmoothStep(0.0f, (float)totalScore, lerp);

            if (lastAnimatedScore != animatiedScore && audio != null)
            {
                // Restarts the tick sound only after 0.05 s of play, so ticks on consecutive
                // frames do not cut each other off.
                if (audio.isPlaying == false || audio.time > 0.05f)
                {
                    audio.Play();
                }
            }

            totalScoreGUI.SetDigits(animatiedScore);

            medalDisplay.DisplayMedalsUpdate(Mathf.Max(minMedals, levelData.GetMedalEarnedCount(Application.loadedLevel, animatiedScore)));

            yield return null;
        }

        // Sets the exact total, as the cast to int can leave the animated value short of it.
        totalScoreGUI.SetDigits(totalScore);

        if (totalScore != animatiedScore && audio != null)
        {
            if (audio.isPlaying == false || audio.time > 0.05f)
            {
                audio.Play();
            }
        }

        medalDisplay.DisplayMedalsUpdate(Mathf.Max(minMedals, levelData.GetMedalEarnedCount(Application.loadedLevel, totalScore)));

        if (hurryTally == false)
        {
            yield return new WaitForSeconds(betweenItemTallyDelay);
        }

        bool newHighScore = false;

        if (totalScore > highscore)
        {
            newHighScore = true;

            highscoreGUI.text = totalScore.ToString();
            highscoreBlinkerParameters.StartBlink();
        }

        int newChapterScore = levelData.GetChapterScoreForLevel(Application.loadedLevel);
        string rankingText = string.Empty;
        int newChapterRank = levelData.GetChapterRankForLevel(Application.loadedLevel, out rankingText);

        // the score is stored so that the score, once passed, should stay passed
        // on a rerun. But if this score made it, it should flash.
        if (newChapterRank < chapterRank && newChapterRank > 0)
        {
            newHighScore = true;

            chapterRankingGUI.text = rankingText;
            chapterRankingBlinkerParameters.StartBlink();
        }

        if (newChapterScore > chapterScore)
        {
            newHighScore = true;

            chapterScoreGUI.text = newChapterScore.ToString();
            chapterScoreBlinkerParameters.StartBlink();
        }

        if (newHighScore && newHighScoreSound != null && audio != null)
        {
            audio.PlayOneShot(newHighScoreSound);
        }

        yield return new WaitForSeconds(0.5f);

        // save the persistant data
        persistantObject.SendMessage("SaveLevelData");

        // Input after this no longer hurries the tally.
        tallyEnded = true;
		
        for (int i = 0; i < enableElements.Length; i++)
        {
            UIElement element = enableElements[i];

            if (element != null)
            {
                element.Enable();
            }
        }
    }

    void Update()
    {
        if (InputManager.inputData.Count >= 1 && tallyEnded == false)
        {
            hurryTally = true;
        }
    }
}
