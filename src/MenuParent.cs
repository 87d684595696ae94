using UnityEngine;

public class MenuParent : MonoBehaviour {
	
	//all menu groups this parent should take care of
	public MenuGroup[] allMenus;
	
	//menu sound
	public SharedSnd menuSnd;
	
	//background image
	public GameObject background;
	
	/// <summary>
	/// Set to 0.1 seconds on each left click and counted down in unscaled time.
	/// </summary>
	[System.NonSerialized]
	public float mousePressTime;
	
	//objects to select first, for the main menu and the pause menu
	public GameObject[] firstSelects;
	
	void Awake() {
		
		//set menu sound to ignore listener pause
		menuSnd.src.ignoreListenerPause = true;
	}
	
	public void LoadMenu() {
	
		//determine which menu object we are going to be at
		GetComponent<UIContainer>().firstSelected = PersistentManager.inMenu ? firstSelects[0] : firstSelects[1];
	
		// Panel 0 is the main menu and panel 10 is the pause menu, so allMenus needs at least 11
		// entries.
		ShowMenu(PersistentManager.inMenu ? 0 : 10, true);
		background.SetActive(PersistentManager.inMenu);
	}
	
	void Update() {
	
		//have mouse being pressed for a brief moment, makes experience cuter
		mousePressTime = Mathf.Max(0, mousePressTime - Time.unscaledDeltaTime);
		if (Input.GetMouseButtonDown(0)) mousePressTime = 0.1f;
	}
	
	public void ShowMenu(int index, bool instant) {
		
		//loop through all menus
		for (int i = 0; i < allMenus.Length; i ++) {
		
			//set index menu to fade in, make all others fade out
			if (i == index) allMenus[i].FadeIn(instant);
			else allMenus[i].FadeOut(instant);
		}
	}
	
	public void FadeToMainMenu() {
		ShowMenu(PersistentManager.inMenu ? 0 : 10, false);
		menuSnd.PlayOneShot(0);
	}
	
	public void QuitGame() {
		//run method for quitting the game, with a check for quitting anywhere
		PersistentManager.QuitGame();
	}
	
	public void Unpause() {
		PersistentManager.SetPause(false);
	}
	
	public void RestartRace() {
		// Reloads the current scene.
		Loader.LoadLevel(Application.loadedLevel);
	}
	
	public void GoToMainMenu() {
		// Scene 1 is loaded as the main menu.
		Loader.LoadLevel(1);
	}
}
