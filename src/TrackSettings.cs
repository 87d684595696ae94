/*
 * Menu page that publishes its lap and difficulty slider values every frame and locks itself once
 * a race starts loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackSettings : MenuGroup {
	
	public Text lapText;
	public Slider lapSlider;
	
	public Slider difficulty;
	
	bool loadingRace;
	
	public override void Update() {
		
		base.Update();
		
		// Runs after base.Update so the lock wins until FadeIn clears it.
		if (loadingRace) group.interactable = false;
		
		lapText.text = "Laps: " + lapSlider.value.ToString();
		
		//make settings from the track settings available elsewhere
		PersistentManager.maxLaps = Mathf.RoundToInt(lapSlider.value);
		
		PersistentManager.aiDifficulty = difficulty.value * 0.1f;
	}
	
	public override void FadeIn(bool instant) {
		base.FadeIn(instant);
		
		loadingRace = false;
	}
	
	public void LoadRace() {
		loadingRace = true;
		Loader.LoadLevel(2);
	}
}
