/*
 * Grenade pickup that goes ahead only while the player is in cover and not already holding a
 * grenade. It then hands control from shooting to grenade throwing, hides the gun and spawns a
 * grenade.
 */
using UnityEngine;

public class PickupGrenade: PickupItem
{
	private PlayerShooting playerShooting;
	private PlayersGrenade playerGrenade;
	private PlayerMovement playerMovement;

    protected
	override void Awake()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player != null)
		{
			playerShooting = player.GetComponent<PlayerShooting>();
			playerGrenade = player.GetComponent<PlayersGrenade>();
			playerMovement = player.GetComponent<PlayerMovement>();
		}
		base.Awake();
	}

	public
	override void PickedUp()
	{
		if(playerMovement.State != PlayerMovement.MovementState.Cover)
		{
			return;
		}

		if(playerGrenade.IsHoldingGrenade())
		{
			return;
		}

		base.PickedUp();
	}

	protected
	override void PickedUpSpecific()
	{
		// These components come from the Player-tagged object found in Awake.
		playerShooting.enabled = false;
		playerGrenade.enabled = true;

		playerShooting.HideGun();
		playerGrenade.SpawnGrenade();
	}
	
}
