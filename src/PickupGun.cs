using UnityEngine;

public class PickupGun : PickupItem
{
	public GameObject weapon;

	//scene index to check for unlocking weapon pickup.
	public int unlockScene = 0;
	/// <summary>
	/// Unlock scene used by the lite build; UnlockScene exposes only the full one.
	/// </summary>
	public int unlockSceneLite = 0;

	private PlayerShooting playerShooting;
	private PlayerAnimation playerAnimation;

	public int UnlockScene
	{
		get{ return unlockScene;}
	}

    protected
	override void Awake()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player != null)
		{
			playerShooting = player.GetComponent<PlayerShooting>();
			playerAnimation = player.GetComponent<PlayerAnimation>();

		}
		base.Awake();
	}
	
	public
	override void PickedUp()
	{
		base.PickedUp();
	}
	
	public
	override void Disable()
	{
		base.Disable();
	}
	
	protected
	override void PickedUpSpecific()
	{
		// Without a player found in Awake the weapon is not given.
		if(playerShooting != null)
		{
			playerShooting.InitialiseGun(weapon);
			//only show new if not currently blocking, otherwise when blocking is finished, the 
			//player will not go back to idle from the new animation.
			if(!playerAnimation.Blocking)
			{
				playerAnimation.CrossFadeAnimation(PlayerAnimation.PlayerAnimationType.NewWeapon, false);
			}
		}
	}

}
