/*
 * Tracks two armour pieces, a helmet and a kevlar vest, where each point of damage strips one
 * piece and filling an empty slot heals one point. The helmet is a pooled instance parented to an
 * attach node found by name. The kevlar is shown by swapping the mesh and texture on a found
 * skinned renderer, and those values are copied into a PlayerKevlar on this object. Initialise
 * must run before any put-on call, since it finds the renderer, the node, the health and the bin.
 * Damage strips the helmet before the kevlar.
 */
using UnityEngine;

public class PlayerArmourController : MonoBehaviour
{
    public GameObject startingHelmet ;
    public GameObject helmetFlyOffEffect;

    public PlayerKevlar startingKevlar;
    public GameObject kevlarFlyOffEffect ;

    /// <summary>
    /// Shader texture property that the kevlar texture is written to on the kevlar renderer's
    /// material.
    /// </summary>
    public string kevlarWrapVariable = "_MainTex";

    public string kevlarMeshNodeName;
    private SkinnedMeshRenderer kevlarMeshRenderer;

    public string helmetAttachNodeName;
    private Transform helmetAttachNode;

    public PlayerKevlar defaultKevlar;
    public PlayerKevlar DefaultKevlar { get { return defaultKevlar; } }

    public bool useStartingArmour = true;

    private GameObject currentHelmet;
    private GameObject currentHelmetPrefab;
    public GameObject CurrentHelmetPrefab { get { return currentHelmetPrefab; } }

    /// <summary>
    /// The PlayerKevlar on this same object holds the mesh and texture of the worn kevlar.
    /// currentKevlar points at it only while kevlar is worn and is null otherwise.
    /// </summary>
    private PlayerKevlar currentKevlarStorage;
    private PlayerKevlar currentKevlar;
    public PlayerKevlar CurrentKevlar { get { return currentKevlar; } }

    private Health playerHealth;

    private bool initialised;

    private GameObject dynamicBin;

    void Awake()
    {
        Initialise();
    }

	public bool FullArmour()
    {
		return HasKevlar() && HasHelmet();
    }

    /// <summary>
    /// The initialised flag lets other code call this before Awake, and the later Awake call then
    /// does nothing. Missing nodes only log an error and leave their fields null.
    /// </summary>
    public void Initialise()
    {
        if (initialised)
        {
            return;
        }
        initialised = true;

        currentKevlarStorage = this.GetComponent<PlayerKevlar>();

        Transform kevlarMeshTransform = transform.FindChildRecursive(kevlarMeshNodeName);
        if (kevlarMeshTransform != null)
        {
            kevlarMeshRenderer = kevlarMeshTransform.GetComponent<SkinnedMeshRenderer>();
            if (kevlarMeshRenderer == null)
            {
                Debug.LogError(this.GetType() + "Awake(): No kevlarMeshRenderer");
            }
        }

        helmetAttachNode = transform.FindChildRecursive(helmetAttachNodeName);
        if (helmetAttachNode == null)
        {
            Debug.LogError(this.GetType() + "Awake(): No helmet Attach Node");
        }

        // Health is taken from the Player-tagged object, not from this one, so heals go to
        // whatever object holds that tag.
        GameObject player = GameObject.FindWithTag("Player");
        if (player != null)
        {
            playerHealth = player.GetComponent<Health>();
        }

        dynamicBin = GameObject.FindWithTag("DynamicBin");
    }

    void Start()
    {
        // Only empty slots are filled, so armour given before Start is kept.
        if (useStartingArmour)
        {
            if ((!HasHelmet()) && (startingHelmet != null))
            {
                PutOnHelmet(startingHelmet);
            }

            if ((!HasKevlar()) && (startingKevlar != null))
            {
                PutOnKevlar(startingKevlar);
            }
        }
    }

    /// <summary>
    /// Unlike Start, this ignores useStartingArmour. A null starting piece only logs a warning
    /// inside the put-on call.
    /// </summary>
    void OnRespawn()
    {
		if (!HasHelmet())
        {
            PutOnHelmet(startingHelmet);
        }

        if (!HasKevlar())
        {
            PutOnKevlar(startingKevlar);
        }
    }

    public void RemoveHelmet()
    {
        if (currentHelmet != null)
        {
            if (helmetFlyOffEffect != null)
            {
                // The fly-off effect copies the worn helmet's pose and is reparented to the
                // dynamic bin, so it does not follow the player.
                GameObject flyingHelmet = ObjectPoolManager.InstantiatePooled(helmetFlyOffEffect, currentHelmet.transform.position, currentHelmet.transform.rotation);
                if (dynamicBin)
                {
                    flyingHelmet.transform.parent = dynamicBin.transform;
                }
            }
            // Both references are cleared after pooling, so HasHelmet reads false from here on.
            currentHelmetPrefab = null;
            ObjectPoolManager.DestroyPooled(currentHelmet);
            currentHelmet = null;
        }
    }

    public void PutOnHelmet(GameObject helmet)
    {
        if (helmet == null)
        {
            Debug.LogWarning(this.GetType() + "PutOnHelmet(): Trying to put on null helmet.");
            return;
        }

        // Swapping one helmet for another does not heal; only filling an empty slot heals one
        // point.
        if (currentHelmet != null)
        {
            RemoveHelmet();           
        }
        else
        {
            playerHealth.Heal(1);
        }

        currentHelmetPrefab = helmet;
        currentHelmet = ObjectPoolManager.InstantiatePooled(helmet, helmetAttachNode.position, helmetAttachNode.rotation);
        currentHelmet.transform.parent = helmetAttachNode;
    }

    public void RemoveKevlar()
    {
        // Without a default look there is nothing to restore the renderer to, so the kevlar stays
        // on.
        if (defaultKevlar == null)
        {
            Debug.LogWarning(this.GetType() + "RemoveKevlar(): No defaultKevlar.");
            return;
        }

        if (currentKevlar != null)
        {
            if (kevlarFlyOffEffect != null)
            {
                // The kevlar effect spawns at the player's root pose, unlike the helmet effect,
                // which uses the helmet's own pose.
                GameObject flyingKevlar = ObjectPoolManager.InstantiatePooled(kevlarFlyOffEffect, transform.position, transform.rotation);
                if (dynamicBin)
                {
                    flyingKevlar.transform.parent = dynamicBin.transform;
                }
            }
            // The storage component keeps the last mesh and texture, so only this reference marks
            // the vest as gone. The renderer is then set back to the default look.
            currentKevlar = null;

            if (kevlarMeshRenderer != null)
            {
                kevlarMeshRenderer.sharedMesh = defaultKevlar.kevlarMesh;
                kevlarMeshRenderer.material.SetTexture(kevlarWrapVariable, defaultKevlar.kevlarWrap);
            }
        }
    }

    public void PutOnKevlar(PlayerKevlar kevlar)
    {
        if (kevlar == null)
        {
            Debug.LogWarning(this.GetType() + "PutOnKevlar(): Trying to put on null kevlar.");
            return;
        }

        // Kevlar put into an empty slot heals one point and points currentKevlar at the storage
        // component. A swap keeps the reference and only overwrites its mesh and texture below.
        if (currentKevlar == null)
        {
            playerHealth.Heal(1);
            currentKevlar = currentKevlarStorage;
        }

        currentKevlar.kevlarMesh = kevlar.kevlarMesh;
		currentKevlar.kevlarWrap = kevlar.kevlarWrap;

        if (kevlarMeshRenderer != null)
        {
            kevlarMeshRenderer.sharedMesh = kevlar.kevlarMesh;
			kevlarMeshRenderer.material.SetTexture(kevlarWrapVariable, kevlar.kevlarWrap);
        }
    }

    /// <summary>
    /// Removes at most one piece per call, the helmet before the kevlar.
    /// </summary>
    public void RemoveOneArmour()
    {
        if (currentHelmet != null)
        {
            RemoveHelmet();
        }
        else if (currentKevlar != null)
        {
            RemoveKevlar();
        }
    }

    public bool HasHelmet()
    {
        return currentHelmet != null;
    }

    public bool HasKevlar()
    {
        return currentKevlar != null;
    }

    public bool HasArmour()
    {
        return (currentHelmet != null || currentKevlar != null);
    }

    /// <summary>
    /// Runs one removal per damage point. Example: damage 3 with a helmet and kevlar removes the
    /// helmet, then the kevlar, and the third pass finds no armour and does nothing.
    /// </summary>
    private void OnDamaged(Health.OnDamagedParameters parameters)
    {
        for (int i = 0; i < parameters.damage; ++i)
        {
            if (HasArmour())
            {
                RemoveOneArmour();
            }
        }        
    }

    /// <summary>
    /// Makes the next Start put the starting armour back on.
    /// </summary>
    private void OnKill()
    {
        useStartingArmour = true;
    }
}
