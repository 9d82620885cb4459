/*
 * Sets up an enemy's optional hat. In the editor, Update keeps the hat object's active state
 * matching hasHat. In play mode, Awake applies the choice once, either destroying the hat or
 * adding extraHatDangerShotPercentage to the CharlieShooting danger chance. On OnKill the hat
 * blinks and, if configured, drops.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CharlieHatActivator : MonoBehaviour {

    public bool hasHat = true;
    public GameObject hatNode;
    public float extraHatDangerShotPercentage = 0.5f;
    public bool addExtraDanger = true;

	public void ActivateHat()
    {
        if(!enabled)
        {
            return;
        }

        if(!hasHat)
        {
            Destroy(hatNode);
            return;
        }

        if(addExtraDanger)
        {
            CharlieShooting charlieShooting = GetComponent<CharlieShooting>();        
            charlieShooting.dangerShotPercentage += extraHatDangerShotPercentage;
        }

        // Disabling makes later calls return early, so the extra danger is added only once.
        enabled = false;
    }

    void Awake()
    {
        if(Application.isPlaying)
        {
            ActivateHat();
        }
    }
 
    void Update()
    {
        if(!Application.isPlaying && hatNode != null && hasHat != hatNode.active)
        {
            hatNode.active = hasHat;
        }
    }

    void OnKill()
    {
        if(hatNode == null)
        {
            return;
        }

        BlinkerParameters blinkerParameters = hatNode.GetComponent<BlinkerParameters>();
        CharlieHatShot charlieHatShot = hatNode.GetComponent<CharlieHatShot>();
        if(blinkerParameters != null)
        {
            blinkerParameters.StartBlink();
        }

        if(charlieHatShot != null && charlieHatShot.dropOnDeath)
        {
            charlieHatShot.Drop();
        }
    }
}
