/*
 * Plays a random tentacle clip at a pitch between 0.8 and 1.2 when something enters the trigger.
 * Its side is right if the object's name contains "_R".
 */
using UnityEngine;
using UnityEngine.Audio;
using Valve.VR.InteractionSystem;

public class TentacleSndTrigger : MonoBehaviour {

	private AudioSource _tAudioSrc;
	private bool _bOnRightSide;

	void Start () {
		_tAudioSrc = GetComponent<AudioSource> ();
		
		if (gameObject.name.Contains ("_R")) {
			_bOnRightSide = true;
		}
		if (TentacleSound.Instance == null)
			Debug.LogWarning ("NEED SOUND MANAGER IN SCENE PLZ");
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	private void OnTriggerEnter (Collider tOther) {
		// && binds before ||, so each side is checked only against its own shared cooldown.
		if (_bOnRightSide && TentacleSound._fRightCD < 0 || !_bOnRightSide && TentacleSound._fLeftCD < 0) {
			_tAudioSrc.pitch = Random.Range (0.8f, 1.2f);
			_tAudioSrc.PlayOneShot (TentacleSound.GetRndSound (_bOnRightSide));
		}
	}
}
