/*
 * Turns the inspector clip slots into a name array indexed by PlayerAnimationType, which
 * PlayerAnimation reads through Aniamtions and copies slot by slot. The array is null until Awake
 * runs. A clip left unassigned gives no name for its type, so applying the set keeps the player's
 * existing name there and a set can override just some types.
 */
using UnityEngine;

public class PlayerAnimationSet : MonoBehaviour {
	
	public string animationSetName = string.Empty;
	public AnimationClip idleAnimation;
	public AnimationClip throwAnimation;
	public AnimationClip aimAnimation;
	public AnimationClip reloadAnimation;
	public AnimationClip deathAnimation;
	public AnimationClip respawnAnimation;
	public AnimationClip jumpAnimation;
	public AnimationClip climbAnimation;
	public AnimationClip rollAnimation;
	public AnimationClip newWeaponAnimation;
	public AnimationClip coverBored;
	public AnimationClip jumpShoot;
	public AnimationClip specialAnimation;
	
	private string[] animations;
	
	/// <summary>
	/// Returns the live array, not a copy, so later changes to it show in every reader.
	/// </summary>
	public string[] Aniamtions {
		get {
			return animations;
		}
	}
	
	void Awake () {
		
		// Count slots, matching PlayerAnimation's own array so SetStateAnimations can walk both
		// with one index.
		animations = new string[(int)PlayerAnimation.PlayerAnimationType.Count];
		
		
		if (idleAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Idle] = idleAnimation.name;
		}
		
		if (throwAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Throw] = throwAnimation.name;
		}
		
		if (aimAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Aim] = aimAnimation.name;
		}
		
		if (reloadAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Reload] = reloadAnimation.name;
		}
		
		if (deathAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Death] = deathAnimation.name;
		}
		
		if (respawnAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Respawn] = respawnAnimation.name;
		}
		
		if (jumpAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Jump] = jumpAnimation.name;
		}
		
		if (climbAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Climb] = climbAnimation.name;
		}
		
		if (rollAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Roll] = rollAnimation.name;
		}
		
		if (newWeaponAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.NewWeapon] = newWeaponAnimation.name;
		}
		
		if (coverBored != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.CoverBored] = coverBored.name;
		}
		
		if (jumpShoot != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.JumpShoot] = jumpShoot.name;
		}
		
		// Each clip writes only its own enum slot, so the order of these checks has no effect. The
		// names are later looked up as state names on PlayerAnimation's animationNode; a name with
		// no state there makes play calls return 0 without playing.
		if (specialAnimation != null) {
			animations[(int)PlayerAnimation.PlayerAnimationType.Special] = specialAnimation.name;
		}
	}
}
