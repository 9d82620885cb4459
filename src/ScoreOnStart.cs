/*
 * On Start, this applies a one-off bonus. It adds multiplier, combo hits and combo time to the
 * ComboCounter found by tag, and adds score immediately to the ScoreCounter found by tag; a
 * counter that is not found is skipped. It also fills the optional text labels.
 */
using UnityEngine;

public class ScoreOnStart : MonoBehaviour {
	public int comboHitsAddition;
	public int comboMultiplierAddition = 1;
	public int scoreAddition;
	public TextMesh multiplierText;
	public TextMesh additionText;
	public float additionComboTime = 0;
	private ComboCounter comboCounter;
	private ScoreCounter scoreCounter;
	
	private void Awake(){
		GameObject comboCounterObject = GameObject.FindWithTag( "ComboCounter" );
		if( comboCounterObject != null ){
			comboCounter = comboCounterObject.GetComponent<ComboCounter>();
		}
		GameObject scoreObject = GameObject.FindWithTag( "ScoreCounter" );
		if( scoreObject != null ){
			scoreCounter = scoreObject.GetComponent<ScoreCounter>();
		}
	}
	
	private void Start(){
		if( comboMultiplierAddition > 0 || comboHitsAddition > 0 ){
			if( comboCounter != null ){
				if( comboMultiplierAddition > 0 ){
					comboCounter.AddMultiplier( comboMultiplierAddition );
				}
				if( comboHitsAddition > 0 ){
					comboCounter.AddCombo( comboHitsAddition );
				}
				// Combo time is added only when a multiplier or hit bonus is positive and the
				// counter exists.
				comboCounter.AddComboTime( additionComboTime );
			}
		}
		
		if( scoreAddition > 0 && scoreCounter != null ){
			scoreCounter.AddScoreImmediate( scoreAddition );
		}

		if( multiplierText != null ){ 
			// The label shows the configured multiplier, even when no counter was found to apply
			// it.
			multiplierText.text = "x" + comboMultiplierAddition;
		}
		if( additionText != null ){ 
			additionText.text = "+" + this.scoreAddition;
		
		}
	}
}
