/*
 * Emits bursts of particles from a legacy ParticleEmitter, moving the emitter to this object's
 * position and rotation before each burst. Initialise runs once, either from the zero-delay Invoke
 * set up in Awake or from whichever Emit call comes first, and it locates the emitter and switches
 * off the emitter's own continuous emission. Emit is called from Start, from OnEnable and, every
 * emissionInterval seconds, from Update, and other scripts can call it too. When worldSpaceSize is
 * off, particle sizes and velocities are multiplied by the distance to the main camera, and the
 * emitter's size range is restored after the burst.
 */
using UnityEngine;

/// <summary>
/// Emits a burst of particles from an emitter on start, on enable or at an interval.
/// </summary>
public class EmitOnce : MonoBehaviour
{
	public bool emitOnStart = true;
	public bool emitOnEnable = true;

	public bool emitOnUpdate;

	public float emissionInterval = 1;

	public ParticleEmitter emitter;
	private float nextEmission;

	public float minSpawnVelocity;
	public float maxSpawnVelocity;

	public bool overrideEmitterVelocity;

	public bool uniformRotationDistribution;

	public bool worldSpaceSize = true;

	public string emitterTag = string.Empty;

	private bool intialised;

	void Awake()
	{
		// Initialise is deferred instead of called here. If OnEnable or Start emits first, Emit
		// runs Initialise itself, and the intialised flag then makes the invoked call return at
		// once.
		Invoke("Initialise", 0f);
	}

	void Initialise()
	{
		if (intialised)
			return;

		intialised = true;

		// FindGameObjectWithTag throws UnityException on an undefined tag and finds nothing when no
		// active object carries it; the catch only logs, and lookup falls through to this object and
		// then its children.
		if (emitter == null && emitterTag != string.Empty)
		{
			try
			{
				GameObject emitterObject = GameObject.FindGameObjectWithTag(emitterTag);
				if (emitterObject != null)
				{
					emitter = emitterObject.GetComponent<ParticleEmitter>();
				}
			}
			catch (UnityException)
			{
				Debug.LogError(GetType().Name + ".Awake(): " + "Error locating emitter tagged " + emitterTag + ". " + "GameObject + " + name + ".");

			}
		}

		// Emitter lookup falls back in this order: the assigned emitter, the tagged object, this
		// object's own emitter, then the first emitter found in the children.
		if (emitter == null)
		{
			emitter = particleEmitter;
		}

		if (emitter == null)
		{
			emitter = GetComponentInChildren<ParticleEmitter>();
		}

		if (emitter != null)
		{
			// Continuous emission is turned off so that particles appear only in the bursts made
			// by Emit.
			emitter.emit = false;
		}
	}

	void Start()
	{
		if (emitOnStart)
			Emit();
	}

	public void Emit()
	{
		if (!intialised)
		{
			Initialise();
		}

		if (emitter != null)
		{
			emitter.transform.position = transform.position;
			emitter.transform.rotation = transform.rotation;

			if (worldSpaceSize)
			{
				// The random float count is truncated. For example, a range of 3.0 to 6.0 yields
				// 3, 4 or 5, and 6 only when the pick lands exactly on 6.0.
				emitter.Emit((int)Random.Range(emitter.minEmission, emitter.maxEmission));
			}
			else
			{

				Camera camera = Camera.mainCamera;
				float minSize = emitter.minSize;
				float maxSize = emitter.maxSize;
				float distance = 1;
				if (camera != null)
				{
					distance = Vector3.Distance(camera.transform.position, transform.position);
					// Sizes grow linearly with camera distance. For example, a minSize of 0.1 seen
					// from 20 units becomes 2. The original values saved above are written back at
					// the end, so the scaling never compounds over repeated calls.
					emitter.minSize = minSize * distance;
					emitter.maxSize = maxSize * distance;
				}

				// The integer overload of Random.Range excludes its upper bound. A range of 3 to 6
				// gives 3, 4 or 5, and equal bounds give the minimum.
				int count = Random.Range((int)emitter.minEmission, (int)emitter.maxEmission);

				if (count > 0 && uniformRotationDistribution && overrideEmitterVelocity)
				{
					float countInv = 1f / count;

					for (int i = 0; i < count; i++)
					{
						// Directions are spread evenly around the Z axis. With count 4, the angles
						// are 0, 90, 180 and 270 degrees, each applied to the up vector. Speed is
						// picked per particle between minSpawnVelocity and maxSpawnVelocity.
						Vector3 normal = Quaternion.Euler(0, 0, 360 * countInv * i) * Vector3.up;

						Vector3 velocity = normal * Random.Range(minSpawnVelocity, maxSpawnVelocity) * distance;

						emitter.Emit(emitter.transform.position, velocity, Random.Range(emitter.minSize, emitter.maxSize),
							 Random.Range(emitter.minEnergy, emitter.maxEnergy), Color.white);
					}
				}
				else
				{
					if (count > 0 && overrideEmitterVelocity)
					{
						for (int i = 0; i < count; ++i)
						{
							Vector3 velocity = emitter.localVelocity;
							velocity.x += Random.Range(-emitter.rndVelocity.x, emitter.rndVelocity.x);
							velocity.y += Random.Range(-emitter.rndVelocity.y, emitter.rndVelocity.y);
							velocity.z += Random.Range(-emitter.rndVelocity.z, emitter.rndVelocity.z);

							// If the random offsets cancel to zero, the velocity falls back to
							// localVelocity plus rndVelocity, so that it still has a direction to
							// clamp.
							if (velocity.sqrMagnitude == 0)
							{
								velocity = emitter.localVelocity + emitter.rndVelocity;
							}


							// The speed is clamped into the range from minSpawnVelocity to
							// maxSpawnVelocity and the direction is kept. For example, a speed of
							// 2 with a minimum of 5 becomes 5. A velocity that is still zero is
							// left as it is, because it cannot be normalized.
							if (velocity.sqrMagnitude > 0)
							{
								if (velocity.magnitude < minSpawnVelocity)
								{
									velocity = velocity.normalized * minSpawnVelocity;
								}
								else if (velocity.magnitude > maxSpawnVelocity)
								{
									velocity = velocity.normalized * maxSpawnVelocity;
								}
							}

							velocity *= distance;

							emitter.Emit(emitter.transform.position, velocity, Random.Range(emitter.minSize, emitter.maxSize),
							 	Random.Range(emitter.minEnergy, emitter.maxEnergy), Color.white);
						}

					}
					else if (count > 0)
					{
						emitter.Emit(count);
					}
				}

				emitter.minSize = minSize;
				emitter.maxSize = maxSize;

			}
		}
	}


	void Update()
	{
		// nextEmission starts at 0, so the first Update with emitOnUpdate set emits at once, and
		// later bursts follow every emissionInterval seconds.
		if (emitOnUpdate && nextEmission < Time.time)
		{
			Emit();
			nextEmission = Time.time + emissionInterval;
		}
	}

	void OnEnable()
	{
		// The first OnEnable runs before Start. With both flags at their default of true, the
		// first activation therefore emits two bursts.
		if (emitOnEnable)
			Emit();
	}
}
