using UnityEngine;

/// <summary>
/// One AudioSource that plays any of a few clips over each other.
/// </summary>
public class SharedSnd : MonoBehaviour {

	public AudioSource src;
	public AudioClip[] clips;

	public void PlayOneShot(int index) {
		src.PlayOneShot(clips[index]);
	}

	public void PlayOneShot(AudioClip clip) {
		src.PlayOneShot(clip);
	}
}
