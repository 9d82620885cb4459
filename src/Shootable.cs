/*
 * Turns a hit delivered through OnShot into a damage message for the nearest Health above this
 * object. Along the way it scales the damage, spawns a pooled hit effect and plays a hit sound for
 * non-explosive hits, and updates the combo and accuracy counters. Chain-reaction explosions with
 * a configured delay go through a coroutine that first announces the delayed damage and sends the
 * real damage after the wait. Awake calls Initialise to look up the tagged scene objects and the
 * parent Health, and OnShot depends on those lookups, the dynamic bin in particular.
 */
using System;
using System.Collections;
using UnityEngine;

public class Shootable : MonoBehaviour
{
	public class OnShotParameters
	{
		public Vector3 point = Vector3.zero;

		public Vector3 direction = Vector3.zero;

		public int damage = 1;

		public float disatance;

		public Health.DamageType damageType;

		public bool countAccuracy = true;

		public int sprayID = -1;

		public bool chainReaction;
	}

	public GameObject hitEffect;

	private float hitEffectFowardOffset = 0.1f;

	public GameObject screenHitEffect;

	public bool countInCombo;

	public bool countTowardsAccuracy;

	public float additionComboTime;

	public float damageMultiplier = 1f;

	public float explosiveDamageMaxDistance = float.MaxValue;

	public float explosionDamageDelay;

	public AudioClip hitSound;

	public bool useBulletForce = true;

	public PickupItem pickUpItem;

	protected ComboCounter comboCounter;

	protected AccuracyCounter accuracyCounter;

	private Health parentHealth;

	/// <summary>
	/// Reused between calls: OnShot overwrites every field it sets on each hit before sending the
	/// value on.
	/// </summary>
	private Health.OnDamagedParameters damageParameters = default(Health.OnDamagedParameters);

	private GameObject dynamicBin;

	public float HitEffectForwardOffset
	{
		get
		{
			return this.hitEffectFowardOffset;
		}
	}

	/// <summary>
	/// Each tagged lookup may come back null; TallyCombo and TallyAccuracy check for that before
	/// using the counters.
	/// </summary>
	public virtual void Initialise()
	{
		if (this.screenHitEffect == null)
		{
			this.screenHitEffect = (Resources.Load("ScreenHitGenericEffect") as GameObject);
		}
		GameObject comboCounterObject = GameObject.FindWithTag("ComboCounter");
		if (comboCounterObject != null)
		{
			this.comboCounter = comboCounterObject.GetComponent<ComboCounter>();
		}
		GameObject accuracyCounterObject = GameObject.FindWithTag("AccuracyCounter");
		if (accuracyCounterObject != null)
		{
			this.accuracyCounter = accuracyCounterObject.GetComponent<AccuracyCounter>();
		}
		this.dynamicBin = GameObject.FindWithTag("DynamicBin");
		this.parentHealth = base.gameObject.GetComponentInParents<Health>();
	}

	private void Awake()
	{
		this.Initialise();
	}

	public void TallyCombo(int damage)
	{
		// A hit on a parent Health that is invincible or disabled adds nothing to the combo.
		if (this.parentHealth != null && (this.parentHealth.invincible || !this.parentHealth.enabled))
		{
			return;
		}
		if (this.comboCounter != null && this.countInCombo)
		{
			this.comboCounter.AddCombo(damage);
		}
	}

	public void TallyAccuracy()
	{
		if (this.countTowardsAccuracy && this.accuracyCounter != null)
		{
			this.accuracyCounter.AddHit();
		}
	}

	public virtual void OnShot(Shootable.OnShotParameters parameters)
	{
		// An explosion farther away than explosiveDamageMaxDistance is dropped entirely: no
		// damage, effect, sound or tallies. The default float.MaxValue never drops one.
		if (parameters.damageType == Health.DamageType.Explosion && parameters.disatance > this.explosiveDamageMaxDistance)
		{
			return;
		}
		// The product is truncated toward zero, so damage 3 with a multiplier of 0.5 becomes 1.
		this.damageParameters.damage = (int)(this.damageMultiplier * (float)parameters.damage);
		this.damageParameters.damageType = parameters.damageType;
		this.damageParameters.invulnerable = true;
		this.damageParameters.sprayId = parameters.sprayID;
		this.damageParameters.chainReaction = parameters.chainReaction;
		this.damageParameters.point = parameters.point;
		if (this.hitEffect && parameters.damageType != Health.DamageType.Explosion && parameters.damageType != Health.DamageType.BarrelExplosion)
		{
			// Places the effect hitEffectFowardOffset times the shot direction back from the
			// impact point, then parents it under the dynamic bin.
			Vector3 position = parameters.point + parameters.direction * -this.hitEffectFowardOffset;
			GameObject hitEffectInstance = ObjectPoolManager.InstantiatePooled(this.hitEffect, position, default(Quaternion));
			hitEffectInstance.transform.parent = this.dynamicBin.transform;
		}
		if (base.audio != null && this.hitSound != null && parameters.damageType != Health.DamageType.Explosion && parameters.damageType != Health.DamageType.BarrelExplosion)
		{
			// A random pitch between 1 and 1.5 keeps repeated hits from sounding identical.
			base.audio.pitch = UnityEngine.Random.Range(1f, 1.5f);
			base.audio.PlayOneShot(this.hitSound);
		}
		// The combo is tallied with the scaled damage, not the raw damage.
		this.TallyCombo(this.damageParameters.damage);
		if (parameters.countAccuracy)
		{
			this.TallyAccuracy();
		}
		// The delayed path needs all three conditions: an Explosion type, chainReaction set, and a
		// positive explosionDamageDelay.
		if (parameters.damageType == Health.DamageType.Explosion && parameters.chainReaction && this.explosionDamageDelay > 0f)
		{
			base.StartCoroutine(this.DelaySendDamageMessage(this.damageParameters));
		}
		else
		{
			this.SendDamageMessage(this.damageParameters);
		}
	}

	private IEnumerator DelaySendDamageMessage(Health.OnDamagedParameters parameters)
	{
		// DelayedDamageHealth goes to this object only, whereas the real damage later travels
		// upward through SendDamageMessage.
		base.SendMessage("DelayedDamageHealth", parameters, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(this.explosionDamageDelay);
		this.SendDamageMessage(parameters);
	}

	private void SendDamageMessage(Health.OnDamagedParameters parameters)
	{
		base.SendMessageUpwards("DamageHealth", parameters, SendMessageOptions.DontRequireReceiver);
	}
}
