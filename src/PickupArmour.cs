/*
 * Armour pickup that gives kevlar if the player has none, otherwise a helmet if one is missing,
 * and otherwise nothing, clearing the pickup message. The PlayerArmourController comes from the
 * Player-tagged object during Awake; without one, no armour is applied.
 */
using UnityEngine;

public class PickupArmour : PickupItem
{
	public GameObject helmet;
	public PlayerKevlar kevlar;
	private PlayerArmourController playerArmourController;

	public string helmetMessage = "Helmet";
	public string kevlarMessage = "Kevlar";
		
    protected
	override void Awake()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player != null)
		{
			playerArmourController = player.GetComponent<PlayerArmourController>();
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
		if(playerArmourController != null)
		{
			if(!playerArmourController.HasKevlar())
			{
				// A non-empty custom message replaces pickupMessage; otherwise the existing
				// message stays.
				if(kevlarMessage != null && kevlarMessage != string.Empty)
					pickupMessage = kevlarMessage;

				playerArmourController.PutOnKevlar(kevlar);
			}
			else if(!playerArmourController.HasHelmet())
			{
				if(helmetMessage != null && helmetMessage != string.Empty)
					pickupMessage = helmetMessage;

				playerArmourController.PutOnHelmet(helmet);
			}
			else
			{
				pickupMessage = string.Empty;
			}
		}

	}
}
