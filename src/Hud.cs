using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Shows the race state of one kart each frame, and only while a kart is assigned and the game is
/// not in a menu.
/// </summary>
public class Hud : MonoBehaviour {

	//the object controlling the kart
	[System.NonSerialized]
	public Kart targetKart;
	
	//a boost meter
	public Slider boostSlider;
	public Image boostSliderImage;
	public Sprite sliderFull;
	public Sprite sliderEmpty;

	//the text keeping track of the position
	public Text posText;
	float kartPosUpdateTime;
	int kartPos;

	//the text keeping track of lap position
	public Text lapText;

	//the text keeping track of the number of doughs held
	public Text doughText;

	public Image doughBack;
	public Sprite chargeImage;
	public Sprite unchargeImage;

	//the text keeping track of time
	public Text timeText;
	public Text lapTimeText;

	//keeps track of item icons
	public Image itemBack;
	public Image itemImage;
	public Sprite[] itemIcons;
	public Sprite[] chargedItemIcons;

	public Color chargeColorItem;
	public Color unchargeColorItem;

	public Image itemUseCircle;
	public Sprite unchargedItemUseCircle;
	public Sprite chargedItemUseCirlce;

	float targetFill;

	float itemShowAmount;

	//blurs that go behind items when kart is held
	public Image itemBlur;
	public Sprite unchargedBlur;
	public Sprite chargedBlur;
	public float maxBlurPos;

	//counts down before the race
	public Text countdownText;
	float countdownScale = 1;
	int countdownCycle = -1;

	//gives a heads up to the player that he is seeing the final lap
	public RectTransform finalLapText;
	float finalLapScale = 1;

	void Update() {
	
		//display stuff for hud if there is a kart
		if (targetKart && !PersistentManager.inMenu) {
		
			//change slider value to match kart's boost
			boostSlider.value = targetKart.boostTime;
			// The bar sprite switches to the full look once boostTime reaches half a unit,
			// whatever the slider's own range is.
			boostSliderImage.sprite = targetKart.boostTime >= 0.5f ? sliderFull : sliderEmpty;
			
			//update position int repeatedly
			kartPosUpdateTime = Mathf.Max (0, kartPosUpdateTime - Time.deltaTime);
			
			//update pos int repeatedly to avoid graphical updates once every frame
			if (kartPosUpdateTime == 0) {
				// The position is re-read only every 0.2 seconds, so the label does not flicker as
				// karts swap places every frame.
				kartPosUpdateTime = 0.2f;
				// racePosition counts from zero, so 0 shows as "1st".
				kartPos = targetKart.racePosition + 1;
			}
			
			//this makes the "th" text at the end of the position int be small
			string thText = "th";
			// Every value past 3 gets "th", which also covers 11, 12 and 13 correctly, but 21 or
			// 22 would read "21th" and "22th".
			switch(kartPos) {
				case 1: thText = "st"; break;
				case 2: thText = "nd"; break;
				case 3: thText = "rd"; break;
			}
			
			//make the text read out the position integer and the "th" text
			posText.text = kartPos.ToString() + "<size=50>" + thText + "</size>";
			
			//Make the lap text read out which lap kart is on
			lapText.text = Mathf.Min(GlobalControl.maxLapsStatic, targetKart.lap + 1).ToString() + "/" + GlobalControl.maxLapsStatic.ToString();
			
			//let the dough text show the kart's current dough bit integer
			doughText.text = "x" + Mathf.Clamp(targetKart.doughBits, 0, 10).ToString();
			
			//set background image for dough based on whether kart is charged
			doughBack.sprite = targetKart.charged ? chargeImage : unchargeImage;
			
			//get the time text to display either overall track time or individual lap times
			if (!PersistentManager.raceOver) {
				// Formats seconds as mm:ss.cc, so 75.437 shows "01:15.43". The hundredths come
				// from (t*100)%100 floored, so 75.999 shows "01:15.99".
				timeText.text = Mathf.Floor(GlobalControl.raceTime / 60).ToString("00") + ":" + Mathf.Floor(GlobalControl.raceTime % 60).ToString("00") + "." + Mathf.Floor((GlobalControl.raceTime * 100) % 100).ToString("00");
				// lapTimes is indexed by the kart's lap, so it must hold an entry for every lap
				// the kart can be on while the race is running.
				lapTimeText.text = Mathf.Floor(GlobalControl.lapTimes[targetKart.lap] / 60).ToString("00") + ":" + Mathf.Floor(GlobalControl.lapTimes[targetKart.lap] % 60).ToString("00") + "." + Mathf.Floor((GlobalControl.lapTimes[targetKart.lap] * 100) % 100).ToString("00");
			}
			
			//display the item blurs when user is bout to use an item
			if (targetKart.itemCycleTime > -1) {
				//enable the blur and set the blur type from charged and uncharged blur sprites
				itemBlur.enabled = true;
				// The x position wraps at maxBlurPos, so the blur scrolls at 7000 units a second
				// and jumps back to the start in a loop.
				itemBlur.sprite = targetKart.charged ? chargedBlur : unchargedBlur;
				//making blur animate by simply changing its position every frame
				itemBlur.rectTransform.anchoredPosition = new Vector2((itemBlur.rectTransform.anchoredPosition.x + Time.deltaTime * 7000f) % maxBlurPos, itemBlur.rectTransform.anchoredPosition.y);
			} else itemBlur.enabled = false;
			
			//change color of item icon background based on whether kart is charged or not
			itemBack.color = targetKart.charged ? chargeColorItem : unchargeColorItem;
			
			//if kart has an item, show the icon for said item and update the fullness of the radial meter
			if (targetKart.itemType > -1) {
				
				//if item is just acquired, make it pop bigger
				itemShowAmount = 1;
				// Holding an item resets the pop scale to full at once, and the shrink branch
				// below only runs after the item is gone.
				itemImage.rectTransform.localScale = Vector3.one;
				
				//enable image and set its icon
				itemImage.enabled = true;
				// itemType indexes both icon arrays, so both need an entry for every item type.
				itemImage.sprite = targetKart.charged ? chargedItemIcons[targetKart.itemType] : itemIcons[targetKart.itemType];
				
				//enable the item meter
				itemUseCircle.enabled = true;
				itemUseCircle.sprite = targetKart.charged ? chargedItemUseCirlce : unchargedItemUseCircle;
				
				//update radial fill depending on item's uses
				HeldItem item = targetKart.heldItems[targetKart.itemType];
				// Fraction of uses left, for example 3 max with 1 used gives 0.667. Max(1, …)
				// keeps a zero-use item from dividing by zero.
				targetFill = (item.maxUses * 1f - item.usedUses * 1f) / Mathf.Max(1, (item.maxUses * 1f));
			}
			else {
				// Shrinks the icon to nothing in a tenth of a second, and hides it and the meter
				// only once it reaches zero.
				itemShowAmount = Mathf.Max(0, itemShowAmount - 10 * Time.deltaTime);
				targetFill = 0;
				itemImage.rectTransform.localScale = Vector3.one * itemShowAmount;
				if (itemShowAmount == 0) {
					itemImage.enabled = false;
					itemUseCircle.enabled = false;
				}
			}
			
			// The meter eases toward its target at a rate of 20 per second instead of snapping to
			// it.
			itemUseCircle.fillAmount = Mathf.Lerp(itemUseCircle.fillAmount, targetFill, 20 * Time.deltaTime);
			
			// countdownCycle stays -1 until Countdown runs and goes back to -1 after "GO!", and
			// the text is hidden while it is -1.
			if (countdownCycle > -1) {
				countdownText.enabled = true;
				countdownText.rectTransform.localScale = Vector3.one * countdownScale;
			}
			else countdownText.enabled = false;
		}
	}
	
	/// <summary>
	/// count 0, 1 and 2 show "3", "2" and "1", and anything above 2 shows "GO!".
	/// </summary>
	public void Countdown(int count) {
		countdownScale = 1;
		countdownCycle = count;
		countdownText.text = count > 2 ? "GO!" : (3 - count).ToString();
		StartCoroutine(CountCycle(count));
	}
	
	IEnumerator CountCycle(int cycle) {
		// Number steps shrink only to half size, while "GO!" shrinks to nothing and then hides the
		// text. The shrink starts slowly and speeds up as the scale falls.
		while (countdownScale > (cycle > 2 ? 0 : 0.5f)) {
			countdownScale -= (1.5f - countdownScale) * Time.deltaTime;
			yield return null;
		}
		
		if(cycle > 2) countdownCycle = -1;
	}
	
	/// <summary>
	/// Run as a coroutine. It shrinks the banner from full size to zero, speeding up as it goes,
	/// and then deactivates it.
	/// </summary>
	public IEnumerator ShowFinalLap() {
		finalLapScale = 1;
		finalLapText.gameObject.SetActive(true);
		
		while(finalLapScale > 0) {
			finalLapScale -= (1.1f - finalLapScale) * Time.deltaTime;
			finalLapText.localScale = Vector3.one * finalLapScale;
			yield return null;
		}
		
		finalLapText.gameObject.SetActive(false);
	}
}
