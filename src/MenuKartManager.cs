using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Spins the chosen preset's model for the kart picker. There is one instance per preset, and only
/// activeKart is shown.
/// </summary>
public class MenuKartManager : MonoBehaviour {

	//data about displayed karts
	public GameObject kartPrefab;
	MenuKart[] karts;
	public int activeKart;
	float rotAngle;
	bool kartChosen;
	Vector3 forwardDir = Vector3.forward;
		
	//texture used for rendering and bloom effect on kart
	public RenderTexture rendTex;
	public BloomOptimized bloom;
	
	void Awake() {
		//instantiate all karts and set their presets so they can display their models
		karts = new MenuKart[PersistentManager.kartPresetsStatic.Length];
		
		for(int i = 0; i < PersistentManager.kartPresetsStatic.Length; i ++) {
			GameObject kart = Instantiate(kartPrefab);

			//parent and position character models
			kart.transform.parent = transform;
			kart.transform.localPosition = Vector3.zero;
			kart.transform.localRotation = Quaternion.identity;
			
			//set its preset
			karts[i] = kart.GetComponent<MenuKart>();
			karts[i].preset = PersistentManager.kartPresetsStatic[i];
			
			//disable it
			kart.SetActive(false);
		}
	}
	
	void Update () {
		//if the kart isn't chosen, have it rotate smoothly
		if (!kartChosen) {
		
			//if no controller input, rotate automatically
			if (InputMaster.camRotInput.x == 0)	rotAngle += Time.unscaledDeltaTime * 30;

			//otherwise tilt with controller input
			else rotAngle += InputMaster.camRotInput.x * Time.unscaledDeltaTime * 200;
		}
		//but if the kart is chosen have it rotate direct to camera
		else rotAngle = Mathf.Lerp(rotAngle, 0, Time.unscaledDeltaTime * 10);
 		// The angle is wrapped at 360 so it does not grow without limit while the model spins
 		// freely.
 		rotAngle = rotAngle % 360;
	
		//rotate forwards to change which kart is being shown
		forwardDir = Vector3.Slerp(forwardDir, new Vector3(Mathf.Sin(rotAngle * Mathf.Deg2Rad), 0, Mathf.Cos(rotAngle * Mathf.Deg2Rad)), Time.unscaledDeltaTime * 10);
		
		for (int i = 0; i < karts.Length; i ++) {
			//activate correct kart
			if (i == activeKart) {
				if (!karts[i].gameObject.activeSelf) karts[i].gameObject.SetActive(true);
				// The shown kart faces a direction that slerps after the angle, which smooths both
				// the auto spin and the stick input.
				karts[i].transform.localRotation = Quaternion.LookRotation(forwardDir, Vector3.up);
			}
			else if (karts[i].gameObject.activeSelf) karts[i].gameObject.SetActive(false);
		}
		
		//change bloom's enabled to match settings
		bloom.enabled = SettingsManager.bloomOn;
	}
	
	/// <summary>
	/// The selection only fires once until CancelChoose runs.
	/// </summary>
	public void ChooseKart() {
		if (!kartChosen) {
			kartChosen = true;
			PersistentManager.playerCharIndex = activeKart;
			
			karts[activeKart].ChooseMe();
		}
	}
	
	public void CancelChoose() {
		
		kartChosen = false;
		rotAngle = 0;
		// Snaps the kart to face the camera at once, with no slerp back.
		forwardDir = new Vector3(Mathf.Sin(rotAngle * Mathf.Deg2Rad), 0, Mathf.Cos(rotAngle * Mathf.Deg2Rad));
	}
}
