using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Results screen. It fills in icons in the sorted finishing order and places the player's position
/// marker.
/// </summary>
public class RaceResults : MonoBehaviour {
	
	//display for the characters that can be viewed
	public ResultsIcon[] charIcons;
	
	//display text for your position
	public Text pos;
	
	//display text for the times you had
	public Text raceTimeText;
	public Text bestLapText;
	
	//where the position's rect should be based on your performance
	public float posHeightMin = 160.5f;
	public float posHeightMax = 868f;
	
	public void ShowResults() {

		//display overall track time for player
		raceTimeText.text = Mathf.Floor(GlobalControl.raceTime / 60).ToString("00") + ":" + Mathf.Floor(GlobalControl.raceTime % 60).ToString("00") + "." + Mathf.Floor((GlobalControl.raceTime * 100) % 100).ToString("00");
		
		//get the best lap time
		float best = GlobalControl.raceTime;
		// Starts from the full race time, so the best lap is never longer than the whole race. Lap
		// slots still at zero would win the comparison.
		for (int i = 0; i < GlobalControl.lapTimes.Length; i ++) best = Mathf.Min(best, GlobalControl.lapTimes[i]);
		bestLapText.text = Mathf.Floor(best / 60).ToString("00") + ":" + Mathf.Floor(best % 60).ToString("00") + "." + Mathf.Floor((best * 100) % 100).ToString("00");
		
		for(int i = 0; i < GlobalControl.sortedKarts.Length; i ++) {
			// Assumes charIcons has at least as many entries as sortedKarts.
			charIcons[i].SetIcon(GlobalControl.sortedKarts[i].preset.charIcon, !GlobalControl.sortedKarts[i].isAi);
			
			//display the player's position
			if (!GlobalControl.sortedKarts[i].isAi) {
				// Each place drops by an eighth of the range. 1st sits at posHeightMax, and 8th
				// sits 7/8 of the way down, at 248.44 with the default heights.
				pos.rectTransform.anchoredPosition = new Vector2(pos.rectTransform.anchoredPosition.x, posHeightMin + (1 - i * 0.125f) * (posHeightMax - posHeightMin));
				
				int displayPos = i + 1;
				
				//this makes the "th" text at the end of the position int be small
				string thText = "th";
				switch(displayPos) {
					case 1: thText = "st"; break;
					case 2: thText = "nd"; break;
					case 3: thText = "rd"; break;
				}
				
				//make the text read out the position integer and the "th" text
				pos.text = displayPos.ToString() + "<size=120>" + thText + "</size>";
			}
		}
	}
	
	//two methods tied to button clicks to navigate the win screen
	public void RestartRace() {
		Loader.LoadLevel(Application.loadedLevel);
	}
	
	public void GoToMainMenu() {
		Loader.LoadLevel(1);
	}
}
