using UnityEngine;

/// <summary>
/// Plays the pipe sounds of the fades: clip 0 when the curtain starts closing, 1 once it is closed.
/// </summary>
public class LabPipe : MonoBehaviour {

	public static LabPipe Instance;
	public AudioClip[] _tSounds;
	private AudioSource _tAudioSrc;

	// Set in Awake, since GameManager already calls PipeSound from its Start.
	void Awake () {
		Instance = this;
		_tAudioSrc = GetComponent<AudioSource> ();
	}

	public static void PipeSound (int iSound) {
		Instance._tAudioSrc.PlayOneShot (Instance._tSounds [iSound]);
	}
}
