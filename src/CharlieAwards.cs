/*
 * Chooses a score award when this enemy dies and spawns it from the object pool near the body.
 * Damage and kill messages nominate candidates, keeping the one with the larger combo multiplier,
 * and LateUpdate spawns the winner and clears the choice. Kill counts, times and positions are
 * static, so kills of different enemies in one frame combine into a multi-kill message that takes
 * precedence over individual awards.
 */
using UnityEngine;

public class CharlieAwards : MonoBehaviour
{
	Transform			rigidbodyNode;
	Health				health;
	public Vector3		awardSpawnOffset;
	public int			excessiveDamageThreshold = 2;
	public GameObject	quickDrawAward;
	Transform			dynamicBin;
	CharlieShooting[]	shootingScripts;
	public GameObject	overKillAward;
	int					killedFrame;
			
	public GameObject[] multiKillMessages;
	static bool			multikillAwarded = false;
	public GameObject	rapidKill;
	public GameObject[]	chainKillMessages;
	static float		lastKillTime;
	public float		chainKillTimeOut = 1.0f;
	static int			chainedKills; 
	GameObject 			bestAward = null;
	public GameObject 	barrelKillAward;
	
	/// <summary>
	/// Shared by all instances: this frame's kill count and the sum of body positions, used to
	/// place the multi-kill message at their mean and cleared in LateUpdate.
	/// </summary>
	static int				multiKillCount = 0;	// Static because you could get a combo amongst enemies!
	static Vector3			positionTally = Vector3.zero;
		
	void Awake ()
	{		
		dynamicBin = GameObject.FindWithTag ("DynamicBin").transform;
		shootingScripts = GetComponents <CharlieShooting>();
		
		rigidbodyNode = GetComponentInChildren <Rigidbody>().transform;
		health = GetComponent<Health>();
	}
	
	void OnDamaged (Health.OnDamagedParameters parameters)
	{
		if (parameters.killed)
		{
			killedFrame = Time.frameCount;
		}
		BarrelKill (parameters);
		OverKill ();
	}
	
	void BarrelKill (Health.OnDamagedParameters parameters)
	{
		// This counts only when the explosion killed this enemy in the same frame, since OnDamaged
		// sets killedFrame just before.
		if (parameters.chainReaction && parameters.damageType == Health.DamageType.Explosion && killedFrame == Time. frameCount)
		{
			SetBestAward (barrelKillAward);
		}
	}
	
	void SetBestAward (GameObject award)
	{
		// The first nomination wins outright; later ones replace it only with a strictly larger
		// comboMultiplierAddition, so ties keep the earlier award.
		if (bestAward == null)
		{
			bestAward = award;
		}
		else if (award != null && bestAward.GetComponent<ScoreOnStart>().comboMultiplierAddition < award.GetComponent<ScoreOnStart>().comboMultiplierAddition)
		{
			bestAward = award;
		}
	}
	
	void OverKill ()
	{
		// For example, with a threshold of 2, health ending at -3 qualifies, while -1 does not.
		if (killedFrame == Time.frameCount && health.HealthPoints <= -excessiveDamageThreshold)
		{
			SetBestAward (overKillAward);
		}
	}
	
	void OnKill ()
	{
		QuickDraw ();
		ChainKill ();
		RapidKill ();

		multiKillCount++;
		positionTally += rigidbodyNode.position;
		
		lastKillTime = Time.time;
	}
	
	void ChainKill ()
	{
		// lastKillTime is static and written after this check, so it holds the previous kill of
		// any enemy. For example, with a timeout of 1 and kills at 10.0, 10.5 and 11.2,
		// chainedKills becomes 1 then 2, selecting messages 0 then 1.
		if (lastKillTime + chainKillTimeOut > Time.time)
		{
			chainedKills++;
			if (chainKillMessages != null && chainKillMessages.Length > 0)
			{
				int index = chainedKills - 1;
				index = Mathf.Clamp (index, 0, chainKillMessages.Length - 1);
				SetBestAward (chainKillMessages[index]);
			}
		}
		else
		{
			chainedKills = 0;	
		}
	}
	
	void Update ()
	{
		multikillAwarded = false;	
	}
		
	void SpawnAward (GameObject message, Vector3 worldPosition)
	{
		GameObject newMessage = ObjectPoolManager.InstantiatePooled (message, worldPosition, Quaternion.identity);
		newMessage.transform.parent = dynamicBin;
	}
	
	void RapidKill ()
	{
		// QuickDraw runs first in OnKill and both return early once an award is chosen, so this
		// award applies only when no script has shot.
		if (bestAward != null)
		{
			return;
		}
		
		bool foundScriptWithHasShot = false;
		for (int i = 0; i < shootingScripts.Length; i++)
		{
			if (shootingScripts[i].HasShot)
			{
				foundScriptWithHasShot = true;
				break;
			}
		}
		
		if (!foundScriptWithHasShot)
		{
			SetBestAward (rapidKill);
		}
	}
		
	void QuickDraw ()
	{
		if (bestAward != null)
		{
			return;
		}
	
		bool foundScriptWithDangerShot = false;
		for (int i = 0; i < shootingScripts.Length; i++)
		{
			if (shootingScripts[i].HadDangerEffectOnDeath)
			{
				foundScriptWithDangerShot = true;
				break;
			}
		}
		
		if (foundScriptWithDangerShot)
		{
			SetBestAward (quickDrawAward);
		}
	}
	
	void LateUpdate ()
	{
		// A multi kill should override all other awards.
		if (multiKillCount > 1 && multiKillMessages != null && multiKillMessages.Length > 0)
		{
			// Two kills use the first message, and higher counts clamp to the last one; for
			// example, 5 kills with 3 messages use index 2.
			int index = multiKillCount - 2;
			index = Mathf.Clamp (index, 0, multiKillMessages.Length - 1);
			SpawnAward (multiKillMessages[index], positionTally / (float) multiKillCount + awardSpawnOffset);
			// This flag suppresses the individual awards of instances whose LateUpdate runs later
			// this frame; Update clears it next frame.
			multikillAwarded = true;
		}
		else if (bestAward != null && !multikillAwarded)
		{
			SpawnAward (bestAward, rigidbodyNode.position + awardSpawnOffset);
		}
		
		multiKillCount = 0;
		positionTally = Vector3.zero;
		bestAward = null;
	}
}
