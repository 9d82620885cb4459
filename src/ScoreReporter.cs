using UnityEngine;
using System.Collections.Generic;

public class ScoreReporter : MonoBehaviour {
	/// <summary>
	/// More than this many failures in a row, without a success in between, suspends sending until
	/// the next ReportScore or success.
	/// </summary>
	const int failedThreshold = 3;
	private bool debugScoreReporting = false; // Error logs shown for score reporting
	private bool enableRetryAfterFailedSend = false; // Allow sending and retrying scores after previous send has failed
	private List<ScoreReport> pendingScoreReports = new List<ScoreReport>( failedThreshold );
	private List<ScoreReport> failedScoreReports = new List<ScoreReport>( failedThreshold );
	private ScoreReport sendingScoreReport;
	private int failedCount;
	private string scoresFileNamePostFix = "ScoreReportScores.file";
	private string leaderboardIDsFileNamePostFix = "ScoreReportLIDs.file";
	private string loadedPlayerIdentifier = string.Empty;
	/// <summary>
	/// The first instance to wake owns loading and saving; other instances skip those.
	/// </summary>
	private static ScoreReporter scoreReporterInstance = null;
	
	[System.Serializable] // Visible in editor for debugging
	public class ScoreReport {
		public string leaderboardID = string.Empty;
		public long score;
		
		public ScoreReport ( string leaderboardID, long score ){
			this.leaderboardID = leaderboardID;
			this.score = score;
		}
		
		public ScoreReport ( ScoreReport other ){
			leaderboardID = other.leaderboardID;
			score = other.score;
		}
	}
	
	private void Awake(){
		if( scoreReporterInstance != null && scoreReporterInstance != this ) { return; }
		scoreReporterInstance = this;
	}
	
	private void OnEnable(){
		GameCenterManager.reportScoreFinished += ReportScoreFinished;
		GameCenterManager.reportScoreFailed += ReportScoreFailed;
	}
	
	private void OnDisable(){
		GameCenterManager.reportScoreFinished -= ReportScoreFinished;
		GameCenterManager.reportScoreFailed -= ReportScoreFailed;
	}
	
	public void ReportScore( int sceneIndex, long score, string leaderboardID ){
		if( debugScoreReporting ){
			Debug.Log( string.Format( "ScoreReporter.ReportScore(): scene: {0} score: {1} leaderboardID: {2}", sceneIndex, score, leaderboardID ) );
		}
		// Reports are only queued while Game Center is available and the player authenticated;
		// otherwise the score is dropped, not stored.
		if( leaderboardID == string.Empty ){
			Debug.LogWarning( "No score leaderboard set for this level, scene ID: "+sceneIndex+"." );
		} else if( GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated() ){
			pendingScoreReports.Add ( new ScoreReport( leaderboardID, score ) );
			SendNextScore();
		}
	}
	
	// Keep sending scores until the list of scores are exhausted and there are no errors
	private void SendNextScore(){
		if( debugScoreReporting ){
			Debug.Log( "ScoreReporter.SendNextScore(): try sending score" );
		}		

		// Only one report is in flight at a time; the finished and failed callbacks resume the
		// queue.
		if( sendingScoreReport != null ) { return; } // score reporting in action, try again after this report succeeds or fails
		if( !GameCenterBinding.isGameCenterAvailable() || !GameCenterBinding.isPlayerAuthenticated() ) { return; }
		
		// New reports go before earlier failures, oldest first in each list.
		if( pendingScoreReports.Count > 0 ){
			sendingScoreReport = pendingScoreReports[0];
		} else if( failedScoreReports.Count > 0 ){
			sendingScoreReport = failedScoreReports[0];
		}
		if( sendingScoreReport != null ){
			if( debugScoreReporting ){
				Debug.Log( string.Format( "ScoreReporter.ReportScore() sendingScoreReport: score: {0} leaderboardID: {1}", sendingScoreReport.score, sendingScoreReport.leaderboardID ) );
			}		
			GameCenterBinding.reportScore( sendingScoreReport.score, sendingScoreReport.leaderboardID );
		}
	}
	
	// Triggered when sub-system has succeeded to send a score
	private void ReportScoreFinished( string category ){
		if( debugScoreReporting ){
			Debug.Log( "ScoreReporter success: "+category );
		}

		// These errors should never trigger but exist for debugging purposes
		if( sendingScoreReport != null && category != sendingScoreReport.leaderboardID ){
			Debug.Log( "ScoreReporter error: Successfully reported score for category "+category+" but expected "+sendingScoreReport.leaderboardID+"." );
		}
		
		// Do not resend successful scores
		if( sendingScoreReport != null ){
			if( pendingScoreReports.Contains( sendingScoreReport ) ){
				pendingScoreReports.Remove( sendingScoreReport );
			} else if( failedScoreReports.Contains( sendingScoreReport ) ){
				failedScoreReports.Remove( sendingScoreReport );
			}
		}
		
		sendingScoreReport = null;
		SendNextScore();
		// Reset after SendNextScore; the next report may fail before this runs only if the
		// callback comes back synchronously.
		failedCount = 0;
	}
	
	// Triggered when sub-system has failed to send a score
	private void ReportScoreFailed( string category ){
		failedCount++;

		if( debugScoreReporting ){
			Debug.Log("ScoreReporter category: "+category);
		}

		// Optionally keep trying to send failed score reports rather than storing them in a failedScores list
		if( enableRetryAfterFailedSend ){
			// The retry path leaves sendingScoreReport set, so this call returns at once and
			// nothing is resent until a new callback clears it.
			SendNextScore();
			return;
		}
		
		// Remove errornous score report from pending or failed score reports lists
		if( sendingScoreReport != null ){
			if( pendingScoreReports.Contains( sendingScoreReport ) ){
				pendingScoreReports.Remove( sendingScoreReport );
			}
			if( failedScoreReports.Contains( sendingScoreReport ) ){
				failedScoreReports.Remove( sendingScoreReport );
			}
			// Propagate failed score into failed score list
			failedScoreReports.Add( new ScoreReport( sendingScoreReport ) );
		}

		sendingScoreReport = null;
		
		if( failedCount > failedThreshold ){
			if( debugScoreReporting ){
				Debug.Log( "Suspended reporting scores as failed threshold is reached." );
			}
		} else {
			SendNextScore();
		}
	}
	
	// Triggered by the game each time the authentication changes to a different player and is only called for the ScoreReporter instance registered as scoreReporterInstance
	private void OnAuthenticationChanged( string currentPlayerIdentifier ){
		LoadScoreReports( currentPlayerIdentifier );
	}
	
	// Use OnAplicationFocus instead of OnApplicationPause as the latter does not save score on level change (scene unloaded and the next loaded) on desktop
	private void OnApplicationFocus( bool focus ){		
		// Prevent multiple ScoreReport instances from storing scores using an undefined user id before LoadScoreReports trigger from OnAuthenticationChanged
		if( scoreReporterInstance != null && scoreReporterInstance != this ) { return; } 
		if(  !focus ){
			SaveScoreReports();
		}
	}
	
	// Use OnAplicationQuit instead of OnDestroy as the latter triggers on level change (scene unloaded and the next loaded) on iOS
	private void OnApplicationQuit(){
		// Prevent multiple ScoreReport instances from storing scores using an undefined user id before LoadScoreReports trigger from OnAuthenticationChanged
		if( scoreReporterInstance != null && scoreReporterInstance != this ) { return; } 
		SaveScoreReports();
	}
	
	// Load score reports from EasySave file
	private void LoadScoreReports( string currentPlayerIdentifier ){
		// Only one instance should load scores
		if( scoreReporterInstance != this ) { 
			if( debugScoreReporting ){
				Debug.Log( "incorrect score reporter object terminating load " + currentPlayerIdentifier );
			}
			return; 
		}
		
		// Avoid superfluous file io
		if( currentPlayerIdentifier == loadedPlayerIdentifier ) { 
			if( debugScoreReporting ){
				Debug.Log( "already loaded score reports for player, terminating load " + currentPlayerIdentifier );
			}
			return; 
		}
		
		// Default file name postfix to retain consistency with old score reporter version files ( anonymous user )
		string scoreFileName = scoresFileNamePostFix;
		string leaderboardFileName = leaderboardIDsFileNamePostFix;
		// Empty or null identifiers keep the unprefixed names; otherwise the identifier's MD5
		// fingerprint prefixes each file name.
		if( currentPlayerIdentifier != null && currentPlayerIdentifier != string.Empty ){
			// For the name of the file map identifier to a shorter, allowed length fingerprint string ( only allowed characters for name of file used )
			MD5.MD5 md5 = new MD5.MD5();
			md5.Value = currentPlayerIdentifier;
			scoreFileName = md5.FingerPrint + scoresFileNamePostFix;
			leaderboardFileName = md5.FingerPrint + leaderboardIDsFileNamePostFix;
		}

		if( debugScoreReporting ){
			Debug.Log( "LoadScoreReports try load file " + scoreFileName );
			Debug.Log( "LoadScoreReports try load file " + leaderboardFileName );
		}
		// A previous player's queued reports go to their own file, not to the next player's account
		if( loadedPlayerIdentifier != null && loadedPlayerIdentifier != string.Empty ){
			SaveScoreReports();
			pendingScoreReports.Clear();
			failedScoreReports.Clear();
		}
		// Remeber the identifier so we do not attempt to reload the same file in the same session
		loadedPlayerIdentifier = currentPlayerIdentifier;
		// Load pending score reports stored from a previous session
 		if( EasySave.fileCRCValid( scoreFileName ) && EasySave.fileCRCValid( leaderboardFileName ) ){
			long[] scores = EasySave.loadLongArray( scoreFileName );
			string[] leaderboardIDs = EasySave.loadStringArray( leaderboardFileName );
			if( scores.Length != leaderboardIDs.Length && debugScoreReporting ){
				Debug.Log( "ScoreReporter failed to loaded saved score reports. Array length mismatch." );
			}
			// Loops on the scores length, so fewer IDs than scores throws; the mismatch is only
			// logged.
			for( int i = 0; i < scores.Length; i++ ){
				// Loaded reports go on the failed list, so new reports are sent before them.
				failedScoreReports.Add( new ScoreReport( leaderboardIDs[i], scores[i] ) );
			}
			if( debugScoreReporting ){
				Debug.Log( "ScoreReporter successfully loaded " + scores.Length.ToString() + " score reports." );
			}
			if( debugScoreReporting ){
				Debug.Log( "ScoreReporter successfully loaded file " + scoreFileName );
				Debug.Log( "ScoreReporter successfully loaded file " + leaderboardFileName );
			}
		} else if( debugScoreReporting ) {
				Debug.Log( "LoadScoreReports failed load file " + scoreFileName );
				Debug.Log( "LoadScoreReports failed load file " + leaderboardFileName );
		}
	}
	
	// Save score reports to EasySave file
	private void SaveScoreReports(){
		// Do not save anonymous users as next time scores will be made against another user
		if( loadedPlayerIdentifier == null || loadedPlayerIdentifier == string.Empty ) { return; }
		
		MD5.MD5 md5 = new MD5.MD5();
		md5.Value = loadedPlayerIdentifier;

		// Store score reports to disk if there is a network connection issue other items are covered by EasySave
		string scoreFileName = md5.FingerPrint + scoresFileNamePostFix;
		string leaderboardFileName = md5.FingerPrint + leaderboardIDsFileNamePostFix;
		// Check if there is any reason to save, all scores and leaderboards
		if( pendingScoreReports.Count + failedScoreReports.Count <= 0 ){
			// Remove leftover files if saving is to be skipped
			EasySave.deleteFile( scoreFileName );
			EasySave.deleteFile( leaderboardFileName );
		} else {
			EasySave.crcCheckOn = true;
			List<long> scores = new List<long>();
			List<string> leaderboardIDs = new List<string>();
			// Written as two parallel arrays, pending first and then failed, with index i in each
			// file making up one report.
			for( int i = 0; i < pendingScoreReports.Count; i++ ){
				ScoreReport scoreReport = pendingScoreReports[i];
				scores.Add( scoreReport.score );
				leaderboardIDs.Add( scoreReport.leaderboardID );
			}
			for( int i = 0; i < failedScoreReports.Count; i++ ){
				ScoreReport scoreReport = failedScoreReports[i];
				scores.Add( scoreReport.score );
				leaderboardIDs.Add( scoreReport.leaderboardID );
			}
			EasySave.save( scores.ToArray(), scoreFileName, EasySave.Mode.Overwrite );
			EasySave.save( leaderboardIDs.ToArray(), leaderboardFileName, EasySave.Mode.Overwrite );
			if( debugScoreReporting ){
				Debug.Log( "ScoreReporter successfully saved " + scores.Count.ToString() + " score reports." );
				Debug.Log( "ScoreReporter successfully saved file " + scoreFileName );
				Debug.Log( "ScoreReporter successfully saved file " + leaderboardFileName );
			}
		}
	}
}
