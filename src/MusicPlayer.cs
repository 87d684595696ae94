/*
 * Plays songs through one static audio source set in Awake, stopping any current clip first.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {

	public static AudioSource music;
	
	void Awake() {
		music = GetComponent<AudioSource>();
	}
	
	public static void PlayMusic(Song song) {
		
		music.Stop();
		music.clip = song.theSong;
		music.volume = song.volume;
		music.Play();
	}
	
	public static void StopMusic() {
		music.Stop();
	}
}
