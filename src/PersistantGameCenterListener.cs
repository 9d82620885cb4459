/*
 * Tracks the Game Center player and sends OnAuthenticationChanged to this object's components. The
 * message goes out on the first report, and again each time the identifier changes. While enabled,
 * the component subscribes to the GameCenterManager events. On enable it also reports the
 * currently authenticated player, or an empty string if there is none. The logged-in flag is
 * stored in PlayerPrefs, so after a failed authentication a previously signed-in player's
 * identifier is still reported.
 */
using UnityEngine;

public class PersistantGameCenterListener : MonoBehaviour 
{	 	
	bool loggedIn;
	public bool debugLogging;
	bool firstAuthentication = true;
	string currentPlayerIdentifier = string.Empty;
	string loggedInKey = "loggedInKey";

	//singleton instance
	static PersistantGameCenterListener levelListenerInstance = null;
	void Awake()
	{
		// Only the first instance registers itself as the singleton. SetAutherisedPlayer ignores
		// calls on any other instance.
		if(levelListenerInstance != null && levelListenerInstance != this)
		{
			return;
		}
		levelListenerInstance = this;

		//sores any changes to getting logged in and out
		if(PlayerPrefs.HasKey(loggedInKey))
		{
			// Reads back the string written with bool.ToString, which is "True" or "False".
			loggedIn = bool.Parse(PlayerPrefs.GetString(loggedInKey));
		}
	}

	void OnPlayerAuthenticated()
	{
		if(debugLogging)
		{
			Debug.Log("OnPlayerAuthenticated");
		}
		loggedIn = true;
		PlayerPrefs.SetString(loggedInKey, loggedIn.ToString());
		string playerIdentifier = GameCenterBinding.playerIdentifier();
		SetAutherisedPlayer(playerIdentifier);
	}
	
	void OnPlayerAuthentionFailed(string error)
	{
		string playerIdentifier = string.Empty;
		// A failure while the stored flag says logged in keeps reporting the binding's identifier.
		// Otherwise the player is reported as empty.
		if(loggedIn)
		{
			playerIdentifier = GameCenterBinding.playerIdentifier();
		}

		if(debugLogging)
		{
			Debug.Log("OnPlayerAuthentionFailed");
			Debug.Log(error);
		}
		SetAutherisedPlayer(playerIdentifier);
	}
	
	void OnPlayerLoggedOut()
	{
		loggedIn = false;
		PlayerPrefs.SetString(loggedInKey, loggedIn.ToString());
		
		if(debugLogging)
		{
			Debug.Log("OnPlayerLoggedOut");
		}
		SetAutherisedPlayer(string.Empty);
	}
	
	void OnEnable()
	{
		GameCenterManager.playerAuthenticated += OnPlayerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate += OnPlayerAuthentionFailed;
		GameCenterManager.playerLoggedOut += OnPlayerLoggedOut;

		string playerIdentifier = string.Empty;
		if(GameCenterBinding.isGameCenterAvailable() && GameCenterBinding.isPlayerAuthenticated())
		{
			playerIdentifier = GameCenterBinding.playerIdentifier();
		}
		SetAutherisedPlayer(playerIdentifier);
	}

	void SetAutherisedPlayer(string newPlayerIdentifier)
	{
		if(levelListenerInstance != null && levelListenerInstance != this)
		{
			return;
		}

		// The firstAuthentication flag guarantees one message even when the first identifier
		// matches the initial empty string.
		if(firstAuthentication || currentPlayerIdentifier != newPlayerIdentifier)
		{
			currentPlayerIdentifier = newPlayerIdentifier;
			if(debugLogging)
			{
				Debug.Log("OnAuthenticationChanged " + currentPlayerIdentifier);		
			}

			// This uses the default option, which requires a receiver, so some component on this
			// object must implement OnAuthenticationChanged.
			SendMessage("OnAuthenticationChanged", currentPlayerIdentifier);
			firstAuthentication = false;
		}
	}
		
	void OnDisable()
	{
		GameCenterManager.playerAuthenticated -= OnPlayerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate -= OnPlayerAuthentionFailed;
		GameCenterManager.playerLoggedOut -= OnPlayerLoggedOut;
	}
}
