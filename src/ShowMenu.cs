/*
 * Sends its stored transition options as a TransitionToMenu message to this object's components.
 */
using UnityEngine;

public class ShowMenu : MonoBehaviour
{
    public TransitionToMenuParameters options = new TransitionToMenuParameters();
    
	public void Show()
	{
		gameObject.SendMessage("TransitionToMenu", options);
	}
}
