/*
 * Keeps one static sound hub. Start loads every clip under Resources/Tentacle and seeds three
 * recent indexes, and Update counts both side cooldowns down each frame. GetRndSound restarts the
 * caller's side cooldown at 0.5–1.5 seconds, picks a clip not among the last three, and rotates
 * that clip into the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TentacleSound : MonoBehaviour {

	public static TentacleSound Instance;
	public AudioClip[] _tSounds;
	public static List<int> _iLastUsed = new List<int> ();
	// Use this for initialization
	void Start () {
		if (Instance == null) {
			Instance = this;
		}
		_tSounds = Resources.LoadAll<AudioClip> ("Tentacle");
		// The list is static, so a reloaded scene starts it afresh.
		_iLastUsed.Clear ();
		_iLastUsed.Add (Random.Range (0, _tSounds.Length));
		_iLastUsed.Add (Random.Range (0, _tSounds.Length));
		_iLastUsed.Add (Random.Range (0, _tSounds.Length));
	}
	
	// Update is called once per frame
	void Update () {
		_fRightCD -= Time.deltaTime;
		_fLeftCD -= Time.deltaTime;
	}

	public static float _fLeftCD = 0f, _fRightCD = 0;
	public static AudioClip GetRndSound (bool bRightSide = true) {

		if (bRightSide) {
			_fRightCD = Random.Range (0.5f, 1.5f);
		} else {
			_fLeftCD = Random.Range (0.5f, 1.5f);
		}
			
		int _rnd = Random.Range (0, Instance._tSounds.Length);
		// The loop retries only when there are more clips than remembered indexes. With three or
		// fewer clips, a repeat is allowed, so the loop cannot spin forever.
		while (Instance._tSounds.Length > _iLastUsed.Count && _iLastUsed.Contains (_rnd)) {
			_rnd = Random.Range (0, Instance._tSounds.Length);
		}
		_iLastUsed.RemoveAt (0);
		_iLastUsed.Add (_rnd);
		return Instance._tSounds [_rnd];
	}
}
