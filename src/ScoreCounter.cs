/*
 * Holds the real score in scoreCounter and a HUD counter that tallies up toward it each frame,
 * playing audio and sliding the display on while counting. Queued scores count down their delays
 * in Update and are then added to the real score. ForceScoreQueued adds all of them at once.
 * AddScoreImmediate bumps both counters, so no tally runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreCounter : MonoBehaviour {
	public StatCounter scoreCounter;
	public StatCounter hudDisplayScoreCounter;
	public SlideOnOff slideOnOff;
	public float tallySpeed = 3f;
	private List<DelayedScore> delayedScores = new List<DelayedScore>(3);
	private List<DelayedScore> scratchDelayedScores = new List<DelayedScore>(3);
	
	private void Update(){
		// When paused with deltaTime 0, nothing tallies and no queued delay counts down.
		if( Time.deltaTime <= 0 ){ return; }
		if( scoreCounter.Count > hudDisplayScoreCounter.Count ){
			// Example: a gap of 100, tallySpeed 3 and deltaTime 0.02 add 6 this frame. The minimum
			// of 1 ensures small gaps still close.
			hudDisplayScoreCounter.Count += Mathf.Max( 1, (int)( ( scoreCounter.Count - hudDisplayScoreCounter.Count ) * tallySpeed * Time.deltaTime ) );
			if( audio != null ){
				// Restarts the sound once it has played past 0.05 seconds, giving repeated ticks.
				if( !audio.isPlaying || audio.time > 0.05f ){
					audio.Play();
					slideOnOff.SlideOn();
				}
			}
		}
		if( delayedScores.Count == 0 ){ return; }
		scratchDelayedScores.Clear();
		// Iterates over a copy because matured entries are removed from delayedScores inside the
		// loop.
		scratchDelayedScores.AddRange( delayedScores );
		for( int i = 0; i < scratchDelayedScores.Count; i++ ){
			DelayedScore delayedScore = scratchDelayedScores[i];
			// DelayedScore is a class, so this decrement changes the entry still held in
			// delayedScores.
			delayedScore.delay -= Time.deltaTime;
			if( delayedScore.delay <= 0 ){
				delayedScores.Remove( delayedScore );
				AddScore( delayedScore.score );
			}
		}
	}
	
	public void ForceScoreQueued(){
		for( int i = 0; i < delayedScores.Count; i++ ){
			DelayedScore delayedScore = delayedScores[i];
			AddScore( delayedScore.score );
		}
		delayedScores.Clear();
	}
	
	public void QueueDelayedScore( ScoreValues scoreAddition, float delay ){
		delayedScores.Add( new DelayedScore( (int)scoreAddition, delay ) );
	}
	
	public void QueueDelayedScore( int scoreAddition, float delay ){
		delayedScores.Add( new DelayedScore( scoreAddition, delay ) );
	}

	public void AddScore( ScoreValues scoreAddition ){
		scoreCounter.AddCount( (int)scoreAddition );
	}
	public void AddScore( int scoreAddition ){
		scoreCounter.AddCount( scoreAddition );
	}
	
	public void AddScoreImmediate( int scoreAddition ){
		scoreCounter.AddCount( scoreAddition );
		hudDisplayScoreCounter.AddCount( scoreAddition );
		slideOnOff.SlideOn();
	}

	private class DelayedScore {
		public int score = 0;
		public float delay = 0f;
		public DelayedScore( int score, float delay ){
			this.score = score;
			this.delay = delay;
		}
	}
}
