/*
 * Coordinates a hostage area. In Awake it counts child Health components on objects tagged
 * "Charlie" and registers itself as their kill listener. Each OnKill lowers the count. When it
 * reaches zero, every living child hostage is rescued, related triggers are switched off, the
 * player is told to run and the zone disables itself. While takers remain, the first Charlie
 * trigger entry shows the action message.
 */
using UnityEngine;

public class HostageZone : MonoBehaviour
{
    private int hostageTakerCount;

    PlayerMovement heroMovement;

    public GameObject[] relatedTriggersToDisable;

    public string actionMessage = "Rescue";
    private InfoMessage infoMessage;

    void Awake()
    {
        Health[] hostageHealths = GetComponentsInChildren<Health>();
        foreach (Health health in hostageHealths)
        {
            if (health.gameObject.tag == "Charlie")
            {
                health.AddKillListener(gameObject);
                hostageTakerCount += 1;
            }
        }

        heroMovement = GameObject.FindWithTag("Player").GetComponent<PlayerMovement>();

        GameObject uiManager = GameObject.FindWithTag("UIManager");
        if (uiManager != null)
        {
            // The true argument includes inactive children, so the message component is found even
            // while hidden; the first match is used.
            infoMessage = uiManager.GetComponentsInChildren<InfoMessage>(true)[0];
        }
    }

    void OnKill()
    {
        hostageTakerCount -= 1;

        // With three hostage takers, only the third kill reaches zero and frees the hostages.
        if (hostageTakerCount == 0)
        {
            HostageFree[] hostageDeaths = GetComponentsInChildren<HostageFree>();
            foreach (HostageFree hostageFree in hostageDeaths)
            {
                Health health = hostageFree.gameObject.GetComponent<Health>();
                if (health.Alive())
                {
                    hostageFree.Rescued();
                }
            }

            for (int i = 0; i < relatedTriggersToDisable.Length; i++)
            {
                relatedTriggersToDisable[i].SetActiveRecursively(false);
            }

            heroMovement.Run();
            enabled = false;
        }
        else if (hostageTakerCount < 0)
        {
            Debug.LogError("HostageZone.OnKill() Negative hostage takers?");
        }
    }

    private bool displayAcitonMessage = true;
    void OnCharlieTriggerEnter()
    {
        // Shown at most once per zone, and only while takers remain; an empty actionMessage turns
        // the prompt off.
        if (hostageTakerCount > 0 && displayAcitonMessage && actionMessage != string.Empty)
        {
            infoMessage.Display(actionMessage, true, true);
            displayAcitonMessage = false;
        }
    }
}
