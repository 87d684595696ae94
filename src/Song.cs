/*
 * A clip with its volume, which SettingsManager multiplies by the music cap.
 */
using UnityEngine;

[System.Serializable]
public class Song {
	public AudioClip theSong;
	public float volume = 1;
}
