/*
 * Gates Unity key and mouse queries behind a single focus holder. Every query takes the caller's
 * focus object and returns Unity's answer only when that object is the one last set by stealFocus,
 * so callers without focus read all input as inactive. Plain key queries return false while Ctrl,
 * Alt or Shift is held, whereas the modified variants need one of them held, so a key press with
 * or without a modifier reaches different queries. Static wrappers forward to the Singleton
 * instance, so callers need no reference to it.
 */
using UnityEngine;


/*
 * This class is used for managing Input, currently it just splits keyboard and 
 * mouse input into categories normal, shift, alt and control focus.
 * As well as keeping track of the current focus element
 * Example usage follows:
 * InputManager.GetKeyDown(KeyCode.A, nodeGraph) == true
 * will be true is 'potential focus' element has been focused 
 * by stealFocus(nodeGraph);
 */
public class InputManager : Singleton<InputManager> {
	/// <summary>
	/// Compared by reference against each query's focus argument; null means no element holds
	/// focus, which matches callers that pass no focus.
	/// </summary>
	private object focusElement;
	
	/// <summary>
	/// Replaces any previous holder, so only one element receives input at a time.
	/// </summary>
	public void stealFocus(object focusElement) {
		this.focusElement = focusElement;
	}

	public void releaseFocus(object focusElement) {
		this.focusElement = null;
	}
	
	public bool getKey(KeyCode keyCode, object focus = null) {//Normal key press
		// When both the focus argument and focusElement are null this check passes, so callers
		// using the default read input only while nothing holds focus.
		if(focusElement != focus) {
			return false;
		}
		// The modifier checks reuse the same focus argument, so they pass the same gate. For
		// example, holding Shift+A makes this return false for A, and that press is read through
		// GetModifiedKeyDown instead.
		if(getKey(KeyCodeSpecial.Ctrl, focus) || getKey(KeyCodeSpecial.Alt, focus) || getKey(KeyCodeSpecial.Shift, focus)) {
			return false;
		}			
		return Input.GetKey(keyCode);
	}
	
	public bool getKeyDown(KeyCode keyCode, object focus = null) {//Normal key press
		if(focusElement != focus) {
			return false;
		}
		if(getKey(KeyCodeSpecial.Ctrl, focus) || getKey(KeyCodeSpecial.Alt, focus) || getKey(KeyCodeSpecial.Shift, focus)) {
			return false;
		}
			
		return Input.GetKeyDown(keyCode);
	}
	
	public bool getKeyUp(KeyCode keyCode, object focus = null) {//Normal key press
		if(focusElement != focus) {
			return false;
		}
		if(getKey(KeyCodeSpecial.Ctrl, focus) || getKey(KeyCodeSpecial.Alt, focus) || getKey(KeyCodeSpecial.Shift, focus)) {
			return false;
		}
		return Input.GetKeyUp(keyCode);
	}
    public bool getKey(KeyCodeSpecial keyCode, object focus = null) {//Special key press
		if(focusElement != focus) {
			return false;
		}
		switch(keyCode) {
			case KeyCodeSpecial.Alt:
            	return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
			case KeyCodeSpecial.Shift:
				return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);	
			case KeyCodeSpecial.Ctrl:
				// In macOS editor and player builds the Command keys stand in for Control, so Ctrl
				// shortcuts respond to Cmd there.
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
					return Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
				}
            	return Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl);
			default:
				return false;
		}	
    }

	public bool getKeyDown(KeyCodeSpecial keyCode, object focus = null) {
		if(focusElement != focus) {
			return false;
		}
		
		switch(keyCode) {
			case KeyCodeSpecial.Alt:
				return Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt);
			case KeyCodeSpecial.Shift:
				return Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift);	
			case KeyCodeSpecial.Ctrl:
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
					return Input.GetKeyDown(KeyCode.LeftCommand) || Input.GetKeyDown(KeyCode.RightCommand);
				}
				return Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl);  
			default:
				return false;
		}	
    }

	private bool getModifiedKeyDown(KeyCode keyCode, object focus) {
		if(focusElement != focus) {
			return false;
		}
		// The reverse of the plain queries: true only when some modifier is held in the frame the
		// key goes down. For example, Ctrl+S gives true and S alone gives false. Which modifier
		// was held is not reported.
		bool modified = getKey(KeyCodeSpecial.Ctrl, focus) || getKey(KeyCodeSpecial.Alt, focus) || getKey(KeyCodeSpecial.Shift, focus);
		return modified && Input.GetKeyDown(keyCode);
	}
    public bool getKeyUp(KeyCodeSpecial keyCode, object focus = null) {//Special key press
		if(focusElement != focus) {
			return false;
		}
		
		switch(keyCode) {
			case KeyCodeSpecial.Alt:
            	return Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt);
			case KeyCodeSpecial.Shift:
				return Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift);	
			case KeyCodeSpecial.Ctrl:
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer) {
					return Input.GetKeyUp(KeyCode.LeftCommand) || Input.GetKeyUp(KeyCode.RightCommand);
				}
            	return Input.GetKeyUp(KeyCode.RightControl) || Input.GetKeyUp(KeyCode.LeftControl);
			default:
				return false;
		}			
    }

    /// <summary>
    /// Same rule as getModifiedKeyDown, but for the frame the key is released while a modifier is
    /// still held.
    /// </summary>
    private bool getModifiedKeyUp(KeyCode keyCode, object focus) {
		if(focusElement != focus) {
			return false;
		}
		bool modified = getKey(KeyCodeSpecial.Ctrl, focus) || getKey(KeyCodeSpecial.Alt, focus) || getKey(KeyCodeSpecial.Shift, focus);
		return modified && Input.GetKeyUp(keyCode);
	}   
	public bool getMouseDown(int button, object focus = null){
		if(focusElement != focus) {
			return false;
		}
		// Mouse queries skip the modifier check, so clicks still register with Shift or Ctrl held.
		return Input.GetMouseButtonDown(button);		
	}
	
	public bool getMouseUp(int button, object focus = null){
		if(focusElement != focus) {
			return false;
		}
		return Input.GetMouseButtonUp(button);		
	}
	
	public bool getMouseButton(int button, object focus = null){
		if(focusElement != focus) {
			return false;
		}
		return Input.GetMouseButton(button);		
	}
	
	/// <summary>
	/// Static entry points forward to the Singleton Instance with the same focus rules.
	/// </summary>
	public static void StealFocus(object focusObject){
		Instance.stealFocus(focusObject);
	}

	public static void ReleaseFocus(object focusObject = null) {
		Instance.releaseFocus(focusObject);
	}

	// Wrappers
	public static bool GetKey(KeyCode keyCode, object focus = null){
		return Instance.getKey(keyCode, focus);
	}

	public static bool GetKey(KeyCodeSpecial keyCode, object focus = null){
		return Instance.getKey(keyCode, focus);
	}
	
	public static bool GetKeyDown(KeyCode keyCode, object focus = null){
		return Instance.getKeyDown(keyCode, focus);
	}
	
	public static bool GetKeyDown(KeyCodeSpecial keyCode, object focus = null){
		return Instance.getKeyDown(keyCode, focus);
	}
	
	public static bool GetModifiedKeyDown(KeyCode keyCode, object focus = null) {
		return Instance.getModifiedKeyDown(keyCode, focus);
	}
	
	public static bool GetKeyUp(KeyCode keyCode, object focus = null){
		return Instance.getKeyUp(keyCode, focus);
	}
	
	public static bool GetKeyUp(KeyCodeSpecial keyCode, object focus = null){
		return Instance.getKeyUp(keyCode, focus);
	}

	public static bool GetModifiedKeyUp(KeyCode keyCode, object focus = null){
		return Instance.getModifiedKeyUp(keyCode, focus);
	}

	public static bool GetMouseButtonDown(int mouseBtn, object focus = null) {
		return Instance.getMouseDown(mouseBtn, focus);
	}
	
	public static bool GetMouseButtonUp(int mouseBtn, object focus = null) {
		return Instance.getMouseUp(mouseBtn, focus);
	}
	
	public static bool GetMouseButton(int mouseBtn, object focus = null) {
		return Instance.getMouseButton(mouseBtn, focus);
	}
	
	/// <summary>
	/// Returns Unity's pointer position with no focus gate.
	/// </summary>
	public static Vector3 mousePosition {
		get {return Input.mousePosition;}
	}
}
