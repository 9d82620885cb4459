/*
 * On Start, collects the colliders on hitLayers that lie within definateExplosionRadius, together
 * with those within explosionRadius that pass a line-of-sight ray test. The collected Shootables
 * are grouped by the Health found in their parents, and for each Health only the part with the
 * highest damageMultiplier carries the damage. OnShot is called on every shootable and hat, each
 * rigidbody gets one explosion impulse, and under the Once tally type at most one accuracy hit is
 * recorded. The collections and the parameters object are fields that are cleared and reused on
 * every Explode call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Casts a sphere around itself to find things that can be damaged in the explosion, then damages
/// them for the amount of damage given to it.
/// </summary>
public class Explosion : MonoBehaviour
{
    public float explosionRadius;
	public float definateExplosionRadius;

    public float explosionForce;
    public float upwardsModifier;

    public int damage;

    public int sprayId = -1;

    public LayerMask hitLayers;

    public enum ExplosionAccuracyTallyType
    {
        None,
        Once,
        All,
    }
    public ExplosionAccuracyTallyType accuracyTallyType = ExplosionAccuracyTallyType.Once;

	Dictionary<Health, Shootable> shotObjects = new Dictionary<Health, Shootable>(8);
    List<Shootable> shootables = new List<Shootable>(8);
    List<CharlieHatShot> hatsShot = new List<CharlieHatShot>(8);
    List<Rigidbody> expodedRigidbody = new List<Rigidbody>(8);

    public ComboCounter comboCounter;
    AccuracyCounter accuracyCounter;

    Shootable.OnShotParameters parameters = new Shootable.OnShotParameters();

    List<Collider> colliders = new List<Collider>(16);

    Health.DamageType damageType = Health.DamageType.Explosion;

    bool chainReaction;

    void Awake()
    {
        // Awake requires an active object tagged ComboCounter, while the accuracy counter below is
        // optional.
        comboCounter = GameObject.FindWithTag("ComboCounter").GetComponent<ComboCounter>();
        GameObject accuracyCounterGO = GameObject.FindWithTag("AccuracyCounter");

        if (accuracyCounterGO != null)
        {
            accuracyCounter = accuracyCounterGO.GetComponent<AccuracyCounter>();
        }
    }

    void Start()
    {
        Explode();
    }

    void SpawnedFromDeath()
    {
        // This flag is copied into every OnShot call as chainReaction. It only affects an Explode
        // that runs after it is set, such as the one in Start.
        chainReaction = true;
    }

    public void Explode()
    {
        colliders.Clear();
        colliders.AddRange(Physics.OverlapSphere(transform.position, definateExplosionRadius, hitLayers));

        Collider[] potentialColliders = Physics.OverlapSphere(transform.position, explosionRadius, hitLayers);                

        for (int i = 0; i < potentialColliders.Length; i++)
        {
            Collider collider = potentialColliders[i];
            // Colliders inside the inner radius are always hit, so they skip the ray test.
            if (colliders.Contains(collider))
                continue;


            // The ray starts at the inner radius along the direction to the target's bounds
            // centre. Walking its hits nearest first, reaching the target adds it, while an
            // ExplosionBlocker or a collider without a rigidbody stops the test. Other rigidbody
            // colliders are passed over. When no relevant hit occurs, the target is added at the
            // bottom of the loop.
            bool blocked = false;
			Vector3 direction = collider.bounds.center - transform.position;

            // Hits come back in no set order, so they are sorted nearest first; only what lies
            // before the target can block it.
            RaycastHit[] hits = Physics.RaycastAll(transform.position + direction.normalized * definateExplosionRadius, direction.normalized, direction.magnitude, hitLayers);
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            for (int j = 0; j < hits.Length; j++)
            {
                RaycastHit hit = hits[j];
                if (hit.collider == collider)
                {
                    colliders.Add(collider);
                    // Here blocked only marks the target as handled, so that the check below does
                    // not add it a second time.
                    blocked = true;
                    break;
                }
                else if (hit.collider.GetComponent<ExplosionBlocker>() != null)
                {
                    
                    blocked = true;
                    break;
                }
                else if(hit.collider.attachedRigidbody == null)
                {
                    blocked = true;
                    break;
                }
            }

			if(!blocked)
			{
				colliders.Add(collider);
			}
        }
        
        shotObjects.Clear();
        shootables.Clear();
        hatsShot.Clear();
        
        int damageHits = 0;
        int blockedHits = 0;

        bool countAccuracy = false;

        for (int i = 0; i < colliders.Count; i++)
        {
            Collider hit = colliders[i];

            Health health = hit.gameObject.GetComponentInParents<Health>();
            Shootable shootable = hit.gameObject.GetComponent<Shootable>();

            // Hats go into their own list and never enter shotObjects, so they take full damage
            // apart from the per-Health grouping.
            CharlieHatShot hat = shootable as CharlieHatShot;

            if (shootable != null)
            {
                if (shootable.countTowardsAccuracy)
                {
                    countAccuracy = true;
                }

                if (hat != null)
                {
                    hatsShot.Add(hat);
                }
                else
                {
                    shootables.Add(shootable);

                    // The first part found for each Health is recorded. damageHits counts only
                    // those Health components that are still alive.
                    if (health != null && !shotObjects.ContainsKey(health))
                    {
                        shotObjects.Add(health, shootable);
                        if (health.Alive())
                            damageHits++;
                    }
                    else if (health != null && shotObjects.ContainsKey(health))
                    {
                        // The part with the highest damageMultiplier replaces the earlier one. For
                        // example, with a body at 1 and a head at 2 both in range, the head
                        // carries the damage.
                        if (shotObjects[health].damageMultiplier < shootable.damageMultiplier)
                            shotObjects[health] = shootable;
                    }
                }
            }
        }

        for (int i = 0; i < shootables.Count; i++)
        {
            Shootable shootable = shootables[i];
            Vector3 direction = shootable.transform.position - transform.position;

            parameters.damage = damage;

            // Only the chosen part of each Health gets the damage. Other parts of the same Health,
            // and shootables with no Health at all, still get OnShot but with 0 damage.
            if (!shotObjects.ContainsValue(shootable))
            {
                parameters.damage = 0;
            }

            parameters.direction = direction.normalized;
            parameters.disatance = direction.magnitude;
            parameters.point = shootable.transform.position;
            // Under the All tally type, each OnShot counts accuracy itself. The Once type is
            // tallied after the loops instead.
            parameters.countAccuracy = accuracyTallyType == ExplosionAccuracyTallyType.All;
            parameters.damageType = damageType;
            parameters.sprayID = sprayId;
            parameters.chainReaction = chainReaction;

            shootable.OnShot(parameters);
        }

        for (int i = 0; i < hatsShot.Count; i++)
        {

            CharlieHatShot hat = hatsShot[i];
            Vector3 direction = hat.transform.position - transform.position;


            // sprayID and chainReaction handling differ here: sprayID is not assigned, so the
            // shared parameters object keeps the value written in the shootable loop above.
            parameters.damage = damage;
            parameters.direction = direction.normalized;
            parameters.disatance = direction.magnitude;
            parameters.point = hat.transform.position;
            parameters.countAccuracy = accuracyTallyType == ExplosionAccuracyTallyType.All;
            parameters.damageType = damageType;

            parameters.chainReaction = chainReaction;

            hat.OnShot(parameters);
        }


        expodedRigidbody.Clear();
        for (int i = 0; i < colliders.Count; i++)
        {
            Collider hit = colliders[i];
            // A rigidbody with several colliders in range is pushed only once. The impulse falls
            // off across explosionRadius.
            if (hit.attachedRigidbody != null && !expodedRigidbody.Contains(hit.attachedRigidbody))
            {
                expodedRigidbody.Add(hit.attachedRigidbody);
                hit.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius, upwardsModifier, ForceMode.Impulse);
            }
        }

		// Under Once, a single hit is added if any shootable in the blast counts towards accuracy.
		if (accuracyCounter != null && countAccuracy && accuracyTallyType == ExplosionAccuracyTallyType.Once)
        {
            accuracyCounter.AddHit();
        }

        foreach (var item in shotObjects)
        {
            if (item.Key.Alive())
                blockedHits++;
        }
    }
}
