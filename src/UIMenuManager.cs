using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a stack of shown menus; a null entry on the stack stands for "no menu", so an empty name
/// shows nothing while still occupying a stack slot.
/// </summary>
public class UIMenuManager : MonoBehaviour {
	public UIMenu defaultMenu = null;
	public bool hideAllOnStart = true;
	public UIMenu[] menus = null;
	
	public TransitionType defaultTransitionType = TransitionType.Forward;
	/// <summary>
	/// Seconds left in the current transition; counted down in Update with DeltaRealtime so it
	/// keeps running while Time.timeScale is 0.
	/// </summary>
	private float transitioning = 0.0f;
	
    public enum TransitionType {
        Forward,
        Back,
    };
	
    public enum StackOptions {
        Push,
        Pop,
        Clear,
    };

    private Stack<UIMenu> menuStack = new Stack<UIMenu>(10);
	
	public bool Transitioning
	{
		get
		{
			return transitioning > 0.0f;
		}
	}

	private UIMenu menuBackground = null;
	private Hashtable menusDirectory = new Hashtable();
	
	// for when an object uses this menu Manager as a component
	// instead of being in charge of the whole menu system
	private bool initialised = false;
	
	public void SetDefaultMenu(string defaultMenuName)
	{
		if (menusDirectory.ContainsKey(defaultMenuName) == true)
		{
			defaultMenu = menusDirectory[defaultMenuName] as UIMenu;
		}
	}
	
	//register each menu by name
	private void Awake()
	{
		// Runs in Awake so the directory is filled before any Start calls SetDefaultMenu or
		// ShowMenu by name; a duplicate name keeps the first menu.
		for (int i = 0; i < menus.Length; ++i)
		{
			UIMenu menu = menus[i];

			if (menusDirectory.ContainsKey(menu.name) == false)
			{
				menusDirectory.Add(menu.name, menu);
			}
			else
			{
                Debug.LogError(GetType().Name + ".Start() Two menus are called " + menu.name + ". This menu will be skipped.");
			}
		}
	}

	private void Start()
	{
		Initialise();
	}

    public void Initialise()
    {
        // Start also calls this, so a manager used as a component can be set up early without
        // being set up twice.
        if (initialised == true)
        {
            return;
        }
		
		initialised = true;
		
		foreach (UIMenu menu in menusDirectory.Values)
		{
			if (hideAllOnStart == true)
			{
            	menu.gameObject.SetActiveRecursively(false);
			}
        }
		
        if (defaultMenu != null)
        {
			if (menusDirectory.ContainsValue(defaultMenu) == false)
			{
				Debug.LogWarning(GetType().Name + " " + name + " default menu " + defaultMenu.GetType().Name
					+ " " + defaultMenu.name + " is not contained in the menus list. Adding default menu to menus.");
				menusDirectory.Add(defaultMenu.name, defaultMenu);
			}
			
        	// Pop on an empty stack does nothing, so the default menu just becomes the first
        	// entry.
        	TransitionToMenu(defaultMenu.name, TransitionType.Forward, StackOptions.Pop);
        }
        else
        {
			//show no menu
			ShowMenu(string.Empty, StackOptions.Pop);
        }
    }
	
    public void ShowMenu(UIMenu menu, StackOptions stackOption)
    {
        ShowMenu(menu.name, stackOption);
    }

    public void ShowMenu(string menuName, StackOptions stackOption)
    {
        UIMenu menu = null;
		
		// A background is only swapped when the new menu's background differs from the one
		// showing, so shared backgrounds stay up without flicker.
		bool showBackground = true;
		
        if (menusDirectory.ContainsKey(menuName) == true)
        {
			menu = menusDirectory[menuName] as UIMenu;
		
			if (menu.menuBackground == menuBackground)
			{
				showBackground = false;
			}
		}
		
        // The outgoing menu is deactivated before the stack is changed; with Push it stays on the
        // stack below the new menu.
        if (menuStack.Count > 0)
        {
            // When there is a menu on the stack, we are moving ahead
            if (menuStack.Peek() != null)
			{
				menuStack.Peek().Deactivate();
            	
	            if (showBackground == true && menuBackground != null)
	            {
            		menuBackground.Deactivate();
	            	menuBackground = null;
	            }
			}
			
            switch (stackOption)
            {
                case StackOptions.Pop:
                    menuStack.Pop();
                    break;
                    
                case StackOptions.Clear:
                    menuStack.Clear();
                    break;
            }
        }
        
		if (menu != null)
		{
			menuStack.Push(menu);
			menuStack.Peek().Activate(this);
			
			if (showBackground == true && menu.menuBackground != null)
			{
				menuBackground = menu.menuBackground;
				menuBackground.Activate(this);
			}
		}
		else if (menuName == string.Empty)
		{
			// the user has picked the null menu
			menuStack.Push(null);
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".ShowMenu(): " + typeof(UIMenu).Name + " " + menuName + " is not contained in " + GetType().Name + " " + gameObject.name + ".");
		}
		
		// reset the menu display timer
		transitioning = 0.0f;
    }
	
	public float TransitionToMenu(TransitionToMenuParameters parameters)
	{
		return TransitionToMenu(parameters.menuName, parameters.transitionType, parameters.stackOption);
	}
	
    public float TransitionToMenu(UIMenu menu, TransitionType transitionType, StackOptions stackOption)
    {
        return TransitionToMenu(menu.name, transitionType, stackOption);
    }

    /// <summary>
    /// Returns the longest of the off and on transitions; for example an off of 0.4 s and an on of
    /// 0.6 s gives 0.6 s.
    /// </summary>
    public float TransitionToMenu(string menuName, TransitionType transitionType, StackOptions stackOption)
    {
        UIMenu menu = null;
		
		bool showBackground = true;
		
        if (menusDirectory.ContainsKey(menuName) == true)
        {
            menu = menusDirectory[menuName] as UIMenu;
			
			if (menu.menuBackground == menuBackground)
			{
				showBackground = false;
			}
		}
		
		//output the time that the transition will take to finish
		float transitionTime = 0;
		
        if (menuStack.Count > 0)
        {
            // When there is a menu on the stack, we are moving ahead
            if (menuStack.Peek() != null)
			{
				transitionTime = menuStack.Peek().Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
			
            	if (showBackground == true && menuBackground != null)
	            {
	            	transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
            		// The old background is cleared here but only deactivated by its own off
            		// transition, not by Deactivate.
            		menuBackground = null;
	            }
			}
			
            switch (stackOption)
            {
                case StackOptions.Pop:
                    menuStack.Pop();
                    break;
                    
                case StackOptions.Clear:
                    menuStack.Clear();
                    break;
            }
        }
        
		if (menu != null)
		{
			menuStack.Push(menu);
			// Activate comes before Transition so the on transition runs on an active object.
			menuStack.Peek().Activate(this);
			transitionTime = Mathf.Max(transitionTime, menuStack.Peek().Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
			
			if (showBackground == true && menu.menuBackground != null)
			{
				menuBackground = menu.menuBackground;
				menuBackground.Activate(this);
				transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
			}
		}
		else if (menuName == string.Empty)
		{
			// the user has picked the null menu
			menuStack.Push(null);
		}
		else
		{
			Debug.LogWarning(GetType().Name + ".TransitionToMenu(): " + typeof(UIMenu).Name + " " + menuName + " is not contained in " + GetType().Name + " " + gameObject.name + ".");
		}
		
		//output the time that the transition will take to finish
		transitioning = transitionTime;
		return transitionTime;
    }
	
	/// <summary>
	/// Pops back to the previus menu in the stack
	/// </summary>
	public void PopMenu()
	{
		// An empty stack is only warned about; a null entry on top still counts as a menu and is
		// popped.
		if (menuStack.Count <= 0)
		{
			Debug.LogWarning(GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
			return;
		}
	
        // When there is a menu on the stack, we are moving ahead
        if (menuStack.Peek() != null)
		{
			menuStack.Peek().Deactivate();
		}
		
		//pop off the last menu
		menuStack.Pop();
				
		// After popping, the revealed menu is reactivated; if the stack is now empty or holds the
		// null menu, any background is removed.
		if (menuStack.Count > 0 && menuStack.Peek() != null)
		{
			menuStack.Peek().Activate(this);
			
			//remove the last menu's background if it is different from the current one
			if (menuBackground != menuStack.Peek().menuBackground)
			{
				if (menuBackground != null)
				{
					menuBackground.Deactivate();
					menuBackground = null;
				}
				
				if (menuStack.Peek().menuBackground != null)
            	{
            	    menuBackground = menuStack.Peek().menuBackground;
            	    menuBackground.Activate(this);
            	}
			}
		}
		else if (menuBackground != null)
		{
            menuBackground.Deactivate();
            menuBackground = null;
		}
		
		// reset the menu display timer
		transitioning = 0.0f;
	}
	
	public float PopTransitionMenu()
	{
		return PopTransitionMenu(defaultTransitionType);
	}
	
	/// <summary>
	/// Transitions to the previus menu in the stack
	/// </summary>
	public float PopTransitionMenu(TransitionType transitionType)
	{
		if (menuStack.Count <= 0)
		{
			Debug.LogWarning(GetType().Name + ".PopMenu(): Trying to Pop to a menu when the menu stack is empty.");
			return 0;
		}
	
		//output the time that the transition will take to finish
		float transitionTime = 0;
	
        // When there is a menu on the stack, we are moving ahead
        if (menuStack.Peek() != null)
		{
			// The outgoing menu is not deactivated here, only sent its off transition.
			transitionTime = menuStack.Peek().Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off);
		}
		
		//pop off the last menu
		menuStack.Pop();

		if (menuStack.Count > 0 && menuStack.Peek() != null)
		{
			menuStack.Peek().Activate(this);
			transitionTime = Mathf.Max(transitionTime, menuStack.Peek().Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
			
			//remove the last menu's background if it is different from the current one
			if (menuBackground != menuStack.Peek().menuBackground)
			{
				if (menuBackground != null)
				{
					transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
					menuBackground = null;
				}
				
				if (menuStack.Peek().menuBackground != null)
            	{
            	    menuBackground = menuStack.Peek().menuBackground;
            	    menuBackground.Activate(this);
	            	transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.On));
            	}
			}
		}
		else if (menuBackground != null)
		{
			transitionTime = Mathf.Max(transitionTime, menuBackground.Transition(transitionType, UIMenu.UIMenuTransition.Direction.Off));
            menuBackground = null;
		}
		
		//output the time that the transition will take to finish
		transitioning = transitionTime;
		return transitionTime;
	}
	
	
	/// <summary>
	/// Clears the menu stack, remaining in the current menu until a new one is chosen. Used when closing down a thread of menus
	/// for a new overlay.
	/// </summary>
	public void ClearMenuStack()
	{
		ClearMenuStack(false);
	}
	
	/// <summary>
	/// Clears the menu stack, remaining in the current menu until a new one is chosen. Used when closing down a thread of menus
	/// for a new overlay.
	/// </summary>
	public void ClearMenuStack(bool keepCurrentMenu)
	{
		if (menuStack.Count <= 0)
		{
			return;
		}
		
		// Keeping the current menu leaves it as the only entry, so a later PopMenu has nothing
		// below it to return to.
		if (keepCurrentMenu == true)
		{
			UIMenu menu = menuStack.Peek();
			
			menuStack.Clear();
			menuStack.Push(menu);
		}
		else
		{
	        // When there is a menu on the stack, we are moving ahead
	        if (menuStack.Peek() != null)
			{
				menuStack.Peek().Deactivate();
			}
			if (menuBackground != null)
			{
				menuBackground.Deactivate();
				menuBackground = null;
			}
			
			menuStack.Clear();
		}
	}
	
	void Update()
	{
		if (transitioning > 0.0f)
		{
			transitioning -= DeltaRealtime.deltaRealtime;
		}
	}
}
