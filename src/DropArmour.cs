/*
 * Drops dropObjects[0] while the player's armour is not full and dropObjects[1] once it is, so
 * both entries must be set.
 */
using UnityEngine;

public class DropArmour : DropItem 
{
    private PlayerArmourController armourController;

	private void Awake () {
        armourController = GameObject.FindWithTag("Player").GetComponent<PlayerArmourController>();
	}

	public override void Drop () {
        if (!armourController.FullArmour()) {
            Drop(dropObjects[0]);
        }
        else {
            Drop(dropObjects[1]);
        }
	}
}
