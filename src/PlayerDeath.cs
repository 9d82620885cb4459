/*
 * Runs the game-over sequence when a killing message arrives: it plays a sound, shows and then
 * hides a game-over message, and switches the menu to the continue screen. It also drops a pool of
 * blood after a delay unless the last damage was a fall. The damage type checked is whatever
 * DamageHealth recorded last before OnKill.
 */
using UnityEngine;
using System.Collections;

public class PlayerDeath : MonoBehaviour
{
    public AudioClip gameOverSound;

    public string gameOverText = "Game Over";
    private InfoMessage infoMessage;
    public float deadMessageDelay = 0.5f;

    public string continueScreenName = "ContinueScreen";
    private UIMenuManager menuManager;

    public GameObject poolOfBlood;
    public Transform bloodPoolSpawn;
    public float bloodPoolDelay = 0.75f;
    private Transform dynamicBin;

    private Health.DamageType damageType;

    void Awake()
    {
        GameObject uiManager = GameObject.FindWithTag("UIManager");

        if (uiManager != null)
        {
            // Takes the first InfoMessage under the UI manager, inactive ones included.
            infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
        }

        menuManager = GameObject.FindWithTag("UIManager").GetComponent<UIMenuManager>();

        dynamicBin = GameObject.FindWithTag("DynamicBin").transform;
    }

    private void DamageHealth(Health.OnDamagedParameters parameters)
    {
        damageType = parameters.damageType;
    }

    void OnKill(bool gameOver)
    {
        if (gameOver)
        {
            StartCoroutine(PlayerDead());
            if (damageType != Health.DamageType.Fall)
            {
                // Blood is scheduled separately, so it appears while the message sequence is still
                // running.
                Invoke("SpawnBlood", bloodPoolDelay);
            }
        }
    }

    IEnumerator PlayerDead()
    {
        if (audio != null && gameOverSound != null)
        {
            audio.PlayOneShot(gameOverSound);
        }
        
        infoMessage.ForceHideMessage();
            
        float delay = infoMessage.Display(gameOverText, false, true);

        // Example: a display time of 0.4 seconds with the default 0.5 delay keeps the message up
        // for 0.9 seconds before hiding starts.
        yield return new WaitForSeconds(delay + deadMessageDelay);

        delay = infoMessage.HideMessage(gameOverText);

        yield return new WaitForSeconds(delay);

        menuManager.TransitionToMenu(continueScreenName, UIMenuManager.TransitionType.Forward, UIMenuManager.StackOptions.Pop);
    }

    private void SpawnBlood()
    {
        // The blood is parented to the dynamic bin so it stays where it landed.
        GameObject blood = ObjectPoolManager.InstantiatePooled(poolOfBlood, bloodPoolSpawn.position, Quaternion.identity);
        blood.transform.parent = dynamicBin;
    }
}
