/*
 * A shootable hat that falls off when its health runs out. The first fatal shot adds a rigidbody
 * through Drop, pushes the hat, counts it, shows an award message and sets a random launch
 * velocity with a minimum speed. Every shot also plays the hat's animation, if it has one, and is
 * passed on to Shootable.
 */
using UnityEngine;

public class CharlieHatShot : Shootable {

    public Transform charlieRoot;
    public Vector3 randomVelocityMin = new Vector3(0,0,0);
    public Vector3 randomVelocityMax = new Vector3(0,0,0);
    public int initialVelocityScaleMin;
    public int health = 1;
    public int mass = 5;
    StatCounter hatCounter;
    private bool hatShotAwardMessageOn = true;
    public GameObject hatShotAwardMessage;
    public bool dropOnDeath;

	// Use this for initialization
	void Awake () {
        hatCounter = GameObject.FindWithTag("HatCounter").GetComponent<StatCounter>();
        Initialise();
	}

    public override void OnShot(Shootable.OnShotParameters parameters)
    {
        health -= parameters.damage;
        // Requiring no rigidbody means a hat that has already dropped, whether from an earlier
        // shot or on death, is not counted or launched again.
        if(health <= 0 && rigidbody == null) 
        {
            Drop();
            rigidbody.AddForceAtPosition(parameters.direction * 100, parameters.point, ForceMode.Impulse);
            if (hatCounter)
            {
                hatCounter.Increment();
            }
            if (hatShotAwardMessage != null && hatShotAwardMessageOn == true)
            {
                ObjectPoolManager.InstantiatePooled(hatShotAwardMessage, transform.position, new Quaternion());
            }
            SendMessage("OnBlinkEvent", SendMessageOptions.DontRequireReceiver);
            rigidbody.velocity = new Vector3(Random.Range(randomVelocityMin.x, randomVelocityMax.x),
                Random.Range(randomVelocityMin.y, randomVelocityMax.y),
                Random.Range(randomVelocityMin.z, randomVelocityMax.z));
 
            // Speeds below initialVelocityScaleMin are raised to it while keeping the direction:
            // (1, 1, 0) with a minimum of 3 becomes about (2.12, 2.12, 0). A zero vector first
            // becomes (1, 0, 0) so that it has a direction.
            if(initialVelocityScaleMin > rigidbody.velocity.magnitude)
            {
                if(rigidbody.velocity.sqrMagnitude == 0)
                {
                    rigidbody.velocity = new Vector3(1, 0, 0);
                }
                rigidbody.velocity = rigidbody.velocity.normalized * initialVelocityScaleMin ;
            }
        }



        if (animation != null)
        {
            animation.Play();
        }

        base.OnShot(parameters);
    }

    public void Drop()
    {

        // Acts only while no rigidbody exists, so repeated calls add nothing.
        if (rigidbody == null)
        {
            Rigidbody rigidBodyComponent = gameObject.AddComponent<Rigidbody>();
            rigidBodyComponent.mass = mass;
            rigidBodyComponent.isKinematic = false;
            transform.parent = charlieRoot;
        }
    }
}
