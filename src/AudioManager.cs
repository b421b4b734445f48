/*
 * Plays one of two sounds on a single AudioSource through a lazily made instance that lives across
 * scene loads. Starting a sound stops the one already playing.
 */
using UnityEngine;

/// <summary>
/// Plays the trim sounds. Its clips are blank placeholders.
/// </summary>
public class AudioManager : MonoBehaviour {
	public AudioClip middleClip;
	public AudioClip turnClip;

	private AudioSource audioSource;
	private static AudioManager instance;

	public static AudioManager Instance {
		get {
			if (instance == null) {
				GameObject go = new GameObject("AudioManager");
				instance = go.AddComponent<AudioManager>();
				DontDestroyOnLoad(go);
			}
			return instance;
		}
	}

	void Awake() {
		audioSource = gameObject.AddComponent<AudioSource>();
		// Each clip is 4410 mono samples at 44100 Hz, so it lasts 0.1 s.
		middleClip = AudioClip.Create("middle", 4410, 1, 44100, false);
		turnClip = AudioClip.Create("turn", 4410, 1, 44100, false);
	}

	public void PlayMiddle() {
		Play(middleClip);
	}

	public void PlayTurn() {
		Play(turnClip);
	}

	private void Play(AudioClip clip) {
		audioSource.Stop();
		audioSource.clip = clip;
		audioSource.Play();
	}
}
