/*
 * Sets up a kart for the menu: Start applies the preset's materials, spawns the preset's character
 * and seats it under the first child transform, Update rocks the engine, and ChooseMe passes a
 * pick on to that character.
 */
using UnityEngine;

public class MenuKart : MonoBehaviour
{
	Transform visualMesh;
    public KartPreset preset;
	public MeshRenderer[] bodyMeshes;
	public MeshRenderer[] wheelMeshes;
	public Transform engine;
	public Vector3 seatPos;
	Character myChar;

    // Start is called before the first frame update
    void Start()
    {
		visualMesh = transform.GetChild(0);
        foreach (MeshRenderer bit in bodyMeshes) {
            bit.sharedMaterial = preset.bodyMat;
        }
        foreach (MeshRenderer bit in wheelMeshes) {
            bit.sharedMaterial = preset.wheelMat;
        }
        myChar = Instantiate(preset.character).GetComponent<Character>();
        myChar.myMenuKart = this;
        myChar.transform.parent = visualMesh;
        myChar.transform.localPosition = seatPos - myChar.buttPos;
        // The seat is set before this rotation is applied.
        myChar.transform.localRotation = Quaternion.LookRotation(myChar.forwardDir);
    }

    // Update is called once per frame
    void Update()
    {
        // A sine at 50 radians per second gives about 8 wobbles a second, tilting the engine up to
        // 0.5 degrees either way around z.
        engine.localEulerAngles = new Vector3(0f,0f,Mathf.Sin(Time.time * 50f)*0.5f);
    }

	/// <summary>
	/// This needs myChar, which is only set once Start has run.
	/// </summary>
	public void ChooseMe () {
		myChar.GetHappy();
	}
}
