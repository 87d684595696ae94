using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Fades a CanvasGroup panel in and out and accepts input only while it is fully shown. The panel
/// needs a CanvasGroup and a MenuParent above it.
/// </summary>
public class MenuGroup : MonoBehaviour {
	protected MenuParent topMenu;
	protected CanvasGroup group;
	
	//used for fading
	float fadeDir;
	
	public GameObject firstSelected;
	
	public UnityEvent goBack;
	
	void Awake() {
	
		topMenu = (MenuParent)F.GetTopmostParentComponent<MenuParent>(transform);
		group = GetComponent<CanvasGroup>();
	}

	public virtual void Update() {
	
		// Input is blocked partway through a fade and while the game is loading or respawning, and
		// raycasts follow the same rule.
		group.interactable = group.alpha == 1 && !Loader.loading && !Loader.respawning;
		group.blocksRaycasts = group.interactable;
		
		// Uses unscaled time at 15 alpha per second, so a fade takes about 0.07 seconds and still
		// runs while the game is paused.
		if (fadeDir != 0) { //if we are not at rest for the fading, then fade
		
			//move alpha and clamp it
			group.alpha = Mathf.Clamp01(group.alpha + fadeDir * Time.unscaledDeltaTime * 15);
			
			//if we're done fading, set fade to 0
			if ((fadeDir > 0 && group.alpha == 1) || (fadeDir < 0 && group.alpha == 0)) {
				fadeDir = 0;
			}
		}
		//otherwise allows user inputs for interacting with a menu
		else if (group.interactable) { 	//only allow that kind of interactivity in middle of menu
			
			GoBackMethod();
		}
	}
	
	//method that can be called from next menu to say "go here next"
	public virtual void GoBackMethod() {
	
		//press cancel button to jump back to a menu
		if (Input.GetButtonUp("Cancel") && goBack != null) goBack.Invoke();
	}
	
	//method should be hooked up to menu buttons to fade between menus
	public void FadeToGroup(MenuGroup otherGroup) {
	
		FadeOut(false);
		otherGroup.FadeIn(false);
		
		// FadeToGroup needs Awake to have run, since topMenu is only set there.
		topMenu.menuSnd.PlayOneShot(0);
	}
	
	//methods for making a menu appear via fading
	public virtual void FadeIn(bool instant) {
	
		//keep things consistent
		if (group == null) group = GetComponent<CanvasGroup>();
		
		// FadeIn and FadeOut fetch the group lazily, so they work even when called before Awake.
		if (instant) group.alpha = 1;
		else fadeDir = 1;
		
		//if we brought up an options menu and there's a default selected object, set those
		if (firstSelected) EventSystem.current.SetSelectedGameObject(firstSelected, new BaseEventData(EventSystem.current));
	}
	
	public virtual void FadeOut(bool instant) {
	
		//keep things consistent
		if (group == null) group = GetComponent<CanvasGroup>();
		
		if (instant) group.alpha = 0;
		else fadeDir = -1;
	}
}
