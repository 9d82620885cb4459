using System;

/// <summary>
/// The arguments of UIMenuManager.TransitionToMenu as one inspector field, so a message can carry them.
/// </summary>
[Serializable]
public class TransitionToMenuParameters {
	public string menuName = "";
	public UIMenuManager.TransitionType transitionType = UIMenuManager.TransitionType.Forward;
	public UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Push;
}
