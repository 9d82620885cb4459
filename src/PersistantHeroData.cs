/*
 * Carries the player's gun, helmet and kevlar across a scene load. OnRetainData takes a snapshot
 * from the tagged Player. After a retain, OnPersistData re-equips the new Player and turns off its
 * starting kit. It also adds one starting health for each armour piece.
 */
using UnityEngine;

public class PersistantHeroData : MonoBehaviour 
{
	bool persist;
	GameObject gun;
	GameObject helmet;

	/// <summary>
	/// The kevlar component is reused as a holder, and the current kevlar's mesh and wrap are
	/// copied into it.
	/// </summary>
	public PlayerKevlar kevlar;
	bool hasKelar = true;

	void OnRetainData()
	{
		GameObject player = GameObject.FindWithTag("Player");

		//test for gun
		PlayerShooting shooter = player.GetComponent<PlayerShooting>();
		gun = shooter.CurrentGunPrefab;

		//test for armour
		PlayerArmourController armour = player.GetComponent<PlayerArmourController>();
		helmet = armour.CurrentHelmetPrefab;

		hasKelar = false;
		if(armour.CurrentKevlar != null)
		{
			hasKelar = true;
			kevlar.kevlarMesh = armour.CurrentKevlar.kevlarMesh;
			kevlar.kevlarWrap = armour.CurrentKevlar.kevlarWrap;
		}

		persist = true;
	}

	void OnPersistData()
	{			
		if(persist)
		{	
			GameObject player = GameObject.FindWithTag("Player");
			PlayerShooting shooter = player.GetComponent<PlayerShooting>();
			shooter.Initialise();
			if(gun != null)
			{
				shooter.InitialiseGun(gun);
				shooter.useStartingGun = false;
			}
			
			//test for armour
			PlayerArmourController armour = player.GetComponent<PlayerArmourController>();
			Health health = player.GetComponent<Health>();
			armour.Initialise();
			if(helmet != null)
			{
				armour.PutOnHelmet(helmet);
				// For example, a starting health of 3 with a helmet and kevlar becomes 5.
				health.startingHealth++;
			}

			if(hasKelar)
			{
				armour.PutOnKevlar(kevlar);
				health.startingHealth++;
			}
			// Turning off the starting armour and gun keeps the carried kit from being replaced.
			armour.useStartingArmour = false;
		}
		// Clearing the flag means a load without a preceding retain leaves the player's defaults
		// in place.
		persist = false;
	}
}
