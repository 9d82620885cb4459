/*
 * After an OnKill message, adds up the damage received from the next frame on. Each time the total
 * reaches a higher award threshold than the last one awarded, it spawns that award's pooled
 * message at spawnLocation plus awardMessageOffset.
 */
using UnityEngine;

public class MultiHitCallout : MonoBehaviour
{

    [System.Serializable]
    public class MultiHitAwardMessage
    {
        public GameObject awardMessage;
        public int hitThreshold = 1;
    }

    public Transform spawnLocation;

    public Vector3 awardMessageOffset = new Vector3(0.0f, 2.0f, 0.0f);

    public int startCountingFrame;
    public bool startCounting;

    // multi hit awards...can assume they are sorted from lowest to highest i.e. 2,4,9
    public MultiHitAwardMessage[] awardMessages;

    int hits;

    MultiHitAwardMessage lastHitMessage;

    void Start()
    {
        hits = 0;

        if (spawnLocation == null)
            spawnLocation = transform;
    }

    void OnKill()
    {
        startCounting = true;
        // Counting starts one frame later, so damage arriving in the same frame as OnKill is not
        // counted.
        startCountingFrame = Time.frameCount + 1;
    }

	void OnDamaged (Health.OnDamagedParameters parameters)
	{
        if (startCounting == true && startCountingFrame <= Time.frameCount && enabled == true)
        {
            hits += parameters.damage;

            // FindLast picks the last entry whose threshold is at most hits, which relies on the
            // array being sorted in ascending order. For example, with thresholds 2, 4, 9 and 5
            // hits, it picks 4.
            MultiHitAwardMessage newHitMessage = System.Array.FindLast<MultiHitAwardMessage>(awardMessages, delegate(MultiHitAwardMessage message) { return message.hitThreshold <= hits; });

            // An award is given only when the threshold rises. After 4 has been awarded, 6 hits
            // still find 4 and spawn nothing, while 9 hits spawn the message for 9.
            if (newHitMessage != null && (lastHitMessage == null || lastHitMessage.hitThreshold < newHitMessage.hitThreshold))
            {
                lastHitMessage = newHitMessage;

                if (newHitMessage.awardMessage != null)
                {
                    ObjectPoolManager.InstantiatePooled(newHitMessage.awardMessage, spawnLocation.position + awardMessageOffset, new Quaternion());
                }
            }
        }
	}
}
