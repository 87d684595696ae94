using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The background Image is on this object, and the character Image must be on its first child.
/// </summary>
public class ResultsIcon : MonoBehaviour {
	
	//setting icon colors based on if character is player or AI
	Image icon;
	Image back;
	
	public Sprite playerBack;
	public Sprite aiBack;
	
	void Awake() {
		
		//getting image components
		back = GetComponent<Image>();
		icon = transform.GetChild(0).GetComponent<Image>();
	}
	
	//method for setting the icon and background emblems
	public void SetIcon(Sprite charSprite, bool isPlayer) {
	
		icon.sprite = charSprite;
		back.sprite = isPlayer ? playerBack : aiBack;
	}
}
