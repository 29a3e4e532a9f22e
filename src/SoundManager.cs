/*
 * Plays short sound effects through one AudioSource, in an instance kept across scene loads.
 * PlayOneShot indexes clips by the AudioClips value, so Lose plays clips[3].
 */
using UnityEngine;

public enum AudioClips
{
	Button_Tap,
	DialogBox,
	FirstPlace,
	Lose,
	FireworkLevelWin
}

public class SoundManager : MonoBehaviour {
	public static SoundManager instance = null;

	// One clip for each AudioClips value, in the enum's order.
	public AudioClip[] clips;
	public AudioSource audioSource;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != this) {
			Destroy (gameObject);
		}
	}

	public void PlayOneShot (AudioClips clip) {
		audioSource.PlayOneShot (clips[(int)clip]);
	}
}
