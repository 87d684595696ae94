using UnityEngine;

/// <summary>
/// One AudioSource that plays a random one of its clips.
/// </summary>
public class RandomSnd : MonoBehaviour {

	public AudioSource src;
	public AudioClip[] clips;

	public void Play(float volume) {
		src.PlayOneShot(clips[Random.Range(0, clips.Length)], volume);
	}
}
