using UnityEngine;

public class TireMarkCreate : MonoBehaviour {

	//entry 0 is set from the kart's preset
	public Material[] tireMarkMaterials;
}
