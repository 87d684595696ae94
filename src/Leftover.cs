using UnityEngine;

/// <summary>
/// What an item leaves behind where it ends: a burst and a mark on the ground.
/// </summary>
public class Leftover : MonoBehaviour {

	public ParticleSystem[] effects;
	//marks to choose from, such as salt or pepper, or shell or yolk
	public GameObject[] marks;

	/// <summary>
	/// Shows only mark number mark; -1 shows none.
	/// </summary>
	public void Play(Vector3 position, int effect, int mark) {
		transform.position = position;
		effects[effect].Play();
		for (int i = 0; i < marks.Length; i++) {
			marks[i].SetActive(i == mark);
		}
	}
}
