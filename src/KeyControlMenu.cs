using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Rebinding menu with fifteen dropdowns. Dropdown i must match case i in UpdateCaptions and
/// KeyOptionComparison, and the matching Update…Input handler.
/// </summary>
public class KeyControlMenu : MenuGroup {
	
	//all the dropdowns that will read out what keys are bound to which actions
	public Dropdown[] dropdowns;
	
	//the list of all keys that can be bound
	List<KeyCode> allKeys = new List<KeyCode>();
	
	int chosenAccelInput;
	int chosenBrakeInput;
	int chosenSteerLeftInput;
	int chosenSteerRightInput;
	int chosenItemUseInput;
	int chosenItemAimForwardInput;
	int chosenItemAimBackInput;
	int chosenDriftInput;
	int chosenBoostInput;
	int chosenCamLeftInput;
	int chosenCamRightInput;
	int chosenCamForwardInput;
	int chosenCamBackInput;
	int chosenLookBackInput;
	int chosenPauseInput;
	
	
	public override void FadeIn (bool instant)
	{
		base.FadeIn(instant);
		allKeys = new List<KeyCode>((KeyCode[])System.Enum.GetValues(typeof(KeyCode)));
		UpdateOptions();
		UpdateCaptions();
	}
	
	/// <summary>
	/// Reloads the saved input settings when the menu closes, so bindings that were chosen but not
	/// applied are dropped.
	/// </summary>
	public override void FadeOut (bool instant)
	{
		base.FadeOut(instant);
		SettingsManager.LoadInputSettings();
	}
	
	//methods that update the text when dropdown values are assigned (or for opening the menu)
	void UpdateCaptions() {
	
		string txt = string.Empty;
		
		for (int i = 0; i < dropdowns.Length; i++) {
		
			// On an axis, key0 is the positive side, which is steer right, aim forward, cam right
			// and cam forward, and key1 is the negative side.
			switch(i) {
			
				//accel
				case 0: txt = SettingsManager.inputController.accelGetter.key.key0.ToString(); break;
				
				//brake
				case 1: txt = SettingsManager.inputController.brakeGetter.key.key0.ToString(); break;
				
				//steer left
				case 2: txt = SettingsManager.inputController.steerGetter.key.key1.ToString(); break;
				//steer right
				case 3: txt = SettingsManager.inputController.steerGetter.key.key0.ToString(); break;
				
				//item use
				case 4: txt = SettingsManager.inputController.itemUseGetter.key.key0.ToString(); break;
				
				//aim forward
				case 5: txt = SettingsManager.inputController.itemAimGetter.key.key0.ToString(); break;
				//aim back
				case 6: txt = SettingsManager.inputController.itemAimGetter.key.key1.ToString(); break;
				
				//drift
				case 7: txt = SettingsManager.inputController.driftGetter.key.key0.ToString(); break;
				
				//boost
				case 8: txt = SettingsManager.inputController.boostGetter.key.key0.ToString(); break;
				
				//cam left
				case 9: txt = SettingsManager.inputController.camXGetter.key.key1.ToString(); break;
				//cam right
				case 10: txt = SettingsManager.inputController.camXGetter.key.key0.ToString(); break;
				//cam forward
				case 11: txt = SettingsManager.inputController.camYGetter.key.key0.ToString(); break;
				//cam back
				case 12: txt = SettingsManager.inputController.camYGetter.key.key1.ToString(); break;
				
				//look back
				case 13: txt = SettingsManager.inputController.lookBackGetter.key.key0.ToString(); break;
				
				//pause
				case 14: txt = SettingsManager.inputController.pauseGetter.key.key0.ToString(); break;
				
			}
		
			dropdowns[i].captionText.text = txt;
		}
	}
	
	//method that updates the values in the dropdowns to match what the curently active keys are
	void UpdateOptions() {
	
		//for every dropdownM set the options through its method
		for (int i = 0; i < dropdowns.Length; i++) {
			Dropdown d = dropdowns[i];
			
			// Rebuilt from allKeys, so each dropdown's option index is also an index into allKeys.
			// allKeys must be filled before this runs, or every dropdown is left empty.
			d.options.Clear();
			
			//all options for the dropdown consist of the enum that is from either KeyCode or KeyAxis
			for (int j = 0; j < allKeys.Count; j++) {
			
				d.options.Add(new Dropdown.OptionData(allKeys[j].ToString()));
				
				//determine if we want to set the value for a dropDown, then set its value to the appropriate one based on the text
				if (KeyOptionComparison(i, j)) d.value = j;
			}
			
		}
	}
	
	//determines whether a dropdown value has the correct text to match the current assignment of key inputs or not
	bool KeyOptionComparison(int i, int j) {
		
		switch(i) {
			
			//accel
			case 0: return SettingsManager.inputController.accelGetter.key.key0 == allKeys[j]; //are we seeing the right text vs. the actual acceleration key?
			
			//brake
			case 1: return SettingsManager.inputController.brakeGetter.key.key0 == allKeys[j];
			
			//steer left
			case 2: return SettingsManager.inputController.steerGetter.key.key1 == allKeys[j];
			//steer right
			case 3: return SettingsManager.inputController.steerGetter.key.key0 == allKeys[j];
			
			//item use
			case 4: return SettingsManager.inputController.itemUseGetter.key.key0 == allKeys[j];
			
			//aim forward
			case 5: return SettingsManager.inputController.itemAimGetter.key.key0 == allKeys[j];
			//aim back
			case 6: return SettingsManager.inputController.itemAimGetter.key.key1 == allKeys[j];
			
			//drift
			case 7: return SettingsManager.inputController.driftGetter.key.key0 == allKeys[j];
			
			//boost
			case 8: return SettingsManager.inputController.boostGetter.key.key0 == allKeys[j];
			
			//cam left
			case 9: return SettingsManager.inputController.camXGetter.key.key1 == allKeys[j];
			//cam right
			case 10: return SettingsManager.inputController.camXGetter.key.key0 == allKeys[j];
			//cam forward
			case 11: return SettingsManager.inputController.camYGetter.key.key0 == allKeys[j];
			//cam back
			case 12: return SettingsManager.inputController.camYGetter.key.key1 == allKeys[j];
			
			//look back
			case 13: return SettingsManager.inputController.lookBackGetter.key.key0 == allKeys[j];
			
			//pause
			case 14: return SettingsManager.inputController.pauseGetter.key.key0 == allKeys[j];
			
		}
		
		// A dropdown index past 14 never matches any key.
		return false;
	}
	
	//methods called by dropdowns that reset their own key input assignment to the desired one based on the desired dropdown value
	public void UpdateAccelInput(int index) {
		
		// Only records the index and the caption. Nothing takes effect until ApplySettings.
		chosenAccelInput = index;
		dropdowns[0].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateBrakeInput(int index) {
		chosenBrakeInput = index;
		dropdowns[1].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateSteerLeftInput(int index) {
		chosenSteerLeftInput = index;
		dropdowns[2].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateSteerRightInput(int index) {
		chosenSteerRightInput = index;
		dropdowns[3].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateItemUseInput(int index) {
		chosenItemUseInput = index;
		dropdowns[4].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateItemAimForwardInput(int index) {
		chosenItemAimForwardInput = index;
		dropdowns[5].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateItemAimBackInput(int index) {
		chosenItemAimBackInput = index;
		dropdowns[6].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateDriftInput(int index) {
		chosenDriftInput = index;
		dropdowns[7].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateBoostInput(int index) {
		chosenBoostInput = index;
		dropdowns[8].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateCamLeftInput(int index) {
		chosenCamLeftInput = index;
		dropdowns[9].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateCamRightInput(int index) {
		chosenCamRightInput = index;
		dropdowns[10].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateCamForwardInput(int index) {
		chosenCamForwardInput = index;
		dropdowns[11].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateCamBackInput(int index) {		
		chosenCamBackInput = index;
		dropdowns[12].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdateLookBackInput(int index) {	
		chosenLookBackInput = index;
		dropdowns[13].captionText.text = allKeys[index].ToString();
	}
	
	public void UpdatePauseInput(int index) {	
		chosenPauseInput = index;
		dropdowns[14].captionText.text = allKeys[index].ToString();
	}
	
	//reset inputs to their default
	public void ResetInput() {
	
		// The defaults are written at once, and the dropdowns move to them, so ApplySettings
		// takes the defaults together with any key picked after this.
		SettingsManager.ResetKeyDefaults();
		
		UpdateOptions();
		
		UpdateCaptions();
	}
	
	//apply the currently chosen inputs
	public void ApplySettings() {
	
		//apply all the chosen inputs
		
		SettingsManager.inputController.accelGetter.SetInputs(allKeys[chosenAccelInput]);
		SettingsManager.inputController.brakeGetter.SetInputs(allKeys[chosenBrakeInput]);
		// KeyAxis takes the positive key first, so the right key comes before the left, the same
		// as the key0/key1 order used for the captions.
		SettingsManager.inputController.steerGetter.SetInputs(new KeyAxis(allKeys[chosenSteerRightInput], allKeys[chosenSteerLeftInput]));
		SettingsManager.inputController.itemUseGetter.SetInputs(allKeys[chosenItemUseInput]);
		SettingsManager.inputController.itemAimGetter.SetInputs(new KeyAxis(allKeys[chosenItemAimForwardInput], allKeys[chosenItemAimBackInput]));
		SettingsManager.inputController.driftGetter.SetInputs(allKeys[chosenDriftInput]);
		SettingsManager.inputController.boostGetter.SetInputs(allKeys[chosenBoostInput]);
		SettingsManager.inputController.camXGetter.SetInputs(new KeyAxis(allKeys[chosenCamRightInput], allKeys[chosenCamLeftInput]));
		SettingsManager.inputController.camYGetter.SetInputs(new KeyAxis(allKeys[chosenCamForwardInput], allKeys[chosenCamBackInput]));
		SettingsManager.inputController.lookBackGetter.SetInputs(allKeys[chosenLookBackInput]);
		SettingsManager.inputController.pauseGetter.SetInputs(allKeys[chosenPauseInput]);
		
		SettingsManager.ApplyInputSettings();
	}
}
