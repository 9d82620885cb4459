/*
 * Decides when to spawn a popup prefab through a SpawnObject, recording each popup by prefab name
 * in the PersistentShowOncePopupData on the SceneTransferData object so that showOnce popups
 * appear only once. The popup is triggered by Start, by the OnDamaged and OnPickedUp messages, or
 * by a direct ShowMe call. ShowMe checks the enabled flag, the shared cooldown and the
 * shown-before record, then Invoke runs Spawn after the delay. Awake wires the prefab into the
 * SpawnObject and resolves the spawn parent under the UIManager object.
 */
using UnityEngine;

public class ShowOncePopupSpawner : MonoBehaviour
{
	public enum ShowEvent
	{
		OnShot,
		OnShotInCover,
		OnShotRunning,
		PickedUp,
		LastHealthCover,
		LastHealthRunning,
		OnStart
	}

	public GameObject popupPrefab;

	public SpawnObject spawnObject;

	public ShowOncePopupSpawner.ShowEvent showWhen;

	public Health.DamageType damageType = Health.DamageType.All;

	public string parentTransformName;

	public float delay;

	public bool showOnce = true;

	public bool sharedSpawn;

	public float sharedSpawnTimeOut = 5f;

	private PersistentShowOncePopupData showOncePopupData;

	private PlayerMovement playerMovement;

	private Transform uiManager;

	/// <summary>
	/// Static, so a single cooldown end time is shared by every spawner that has sharedSpawn set.
	/// </summary>
	private static float sharedSpawnLastTime = 0;

	private void Awake()
	{
		this.playerMovement = base.GetComponent<PlayerMovement>();
		this.showOncePopupData = GameObject.FindWithTag("SceneTransferData").GetComponent<PersistentShowOncePopupData>();
		this.SetPopupPrefab(this.popupPrefab);
		this.uiManager = GameObject.FindWithTag("UIManager").transform;
		if ((this.spawnObject.spawnTransform == null && this.parentTransformName != null) || this.parentTransformName != string.Empty)
		{
			this.SetSpawnTransform(this.parentTransformName);
		}
		// When no spawn parent was assigned or found, the popup spawns at this object's own
		// transform.
		if (this.spawnObject.spawnTransform == null)
		{
			this.spawnObject.spawnTransform = base.transform;
		}
	}

	private void Start()
	{
		if (this.showWhen == ShowOncePopupSpawner.ShowEvent.OnStart)
		{
			this.ShowMe();
		}
	}

	public void SetPopupPrefab(GameObject prefab)
	{
		this.popupPrefab = prefab;
		this.spawnObject.spawnObject = prefab;
	}

	public void SetSpawnTransform(string parentNodeName)
	{
		this.parentTransformName = parentNodeName;
		this.spawnObject.spawnTransform = this.uiManager.FindChildRecursive(parentNodeName);
	}

	private void OnDamaged(Health.OnDamagedParameters parameters)
	{
		// OnShot fires on any non-killing hit whose type matches damageType, or on any type when
		// damageType is All, whatever the movement state.
		if (!parameters.killed)
		{
			if (parameters.damageType == this.damageType || this.damageType == Health.DamageType.All)
			{
				if (this.showWhen == ShowOncePopupSpawner.ShowEvent.OnShot)
				{
					this.ShowMe();
					return;
				}
			}
		}
		// The remaining cases need a PlayerMovement on this object and look at its state at the
		// moment of the hit.
		if (this.playerMovement != null)
		{
			PlayerMovement.MovementState state = this.playerMovement.State;
			// The LastHealth cases need healthLeft to be exactly 1 after a hit that did not kill.
			if (!parameters.killed && parameters.healthLeft == 1f)
			{
				if (parameters.damageType == this.damageType || this.damageType == Health.DamageType.All)
				{
					if (this.showWhen == ShowOncePopupSpawner.ShowEvent.LastHealthCover && state == PlayerMovement.MovementState.Cover)
					{
						this.ShowMe();
						return;
					}
				}
			}
			if (!parameters.killed && parameters.healthLeft == 1f)
			{
				if (parameters.damageType == this.damageType || this.damageType == Health.DamageType.All)
				{
					if (this.showWhen == ShowOncePopupSpawner.ShowEvent.LastHealthRunning && state == PlayerMovement.MovementState.Run)
					{
						this.ShowMe();
						return;
					}
				}
			}
			if (!parameters.killed)
			{
				if (parameters.damageType == this.damageType || this.damageType == Health.DamageType.All)
				{
					if (this.showWhen == ShowOncePopupSpawner.ShowEvent.OnShotInCover && state == PlayerMovement.MovementState.Cover)
					{
						this.ShowMe();
						return;
					}
				}
			}
			if (!parameters.killed)
			{
				if (parameters.damageType == this.damageType || this.damageType == Health.DamageType.All)
				{
					if (this.showWhen == ShowOncePopupSpawner.ShowEvent.OnShotRunning && state == PlayerMovement.MovementState.Run)
					{
						this.ShowMe();
						return;
					}
				}
			}
		}
	}

	private void OnPickedUp()
	{
		if (this.showWhen == ShowOncePopupSpawner.ShowEvent.PickedUp)
		{
			this.ShowMe();
		}
	}

	public void ShowMe()
	{
		if (!base.enabled)
		{
			return;
		}
		// sharedSpawnLastTime is the time until which shared spawners stay silent; an accepted
		// call at time 10 with delay 1 and timeout 5 blocks the others until 16.
		if (this.sharedSpawn && ShowOncePopupSpawner.sharedSpawnLastTime > Time.time)
		{
			return;
		}
		// The record is keyed by prefab name, so spawners that use the same prefab share one shown
		// state.
		if (this.showOnce && this.showOncePopupData.HasShownPopup(this.spawnObject.spawnObject.name))
		{
			return;
		}
		if (this.sharedSpawn)
		{
			ShowOncePopupSpawner.sharedSpawnLastTime = Time.time + this.delay + this.sharedSpawnTimeOut;
		}
		base.Invoke("Spawn", this.delay);
	}

	public GameObject Spawn()
	{
		// CancelInvoke with no argument drops every pending Invoke on this component, so a direct
		// call also cancels a queued delayed Spawn.
		base.CancelInvoke();
		// spawnOnce is cleared around the SpawnObject call so its once-only guard can't block the
		// popup, since showOnce governs repeats here; the old value is restored afterwards.
		bool spawnOnce = this.spawnObject.spawnOnce;
		this.spawnObject.spawnOnce = false;
		GameObject result = this.spawnObject.Spawn();
		this.showOncePopupData.MarkPopupAsShown(this.spawnObject.spawnObject.name);
		this.spawnObject.spawnOnce = spawnOnce;
		return result;
	}
}
