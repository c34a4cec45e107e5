/*
 * Each physics step moves the rigidbody to 0.1 units behind _Parent. It turns the body to the
 * parent's rotation flipped 180° about the parent's up, then applies _RotationOffset. Its velocity
 * is set to ten times the position change between the last two steps.
 */
using UnityEngine;

public class VelocityTracker : MonoBehaviour {
	public Transform _Parent;
	private static float VELOCITY_TO_VIBRATION = 0.2f;
	private Rigidbody _RB;

	private Vector3 _tLastPos;
	private Vector3 _tCurrentPos;

	public Vector3 _RotationOffset;

	// Use this for initialization
	void Start () {
		_RB = GetComponent<Rigidbody> ();
	}
	
	void FixedUpdate () {
		_tLastPos = _tCurrentPos;
		_tCurrentPos = transform.position;
		_RB.MovePosition (_Parent.position - (_Parent.forward * 0.1f));
		_RB.MoveRotation (Quaternion.AngleAxis(_RotationOffset.x, _Parent.right) *
		Quaternion.AngleAxis(_RotationOffset.y, _Parent.up) *
		Quaternion.AngleAxis(_RotationOffset.z, _Parent.forward) *
		Quaternion.AngleAxis(180, _Parent.up) *
		_Parent.rotation);

		_RB.velocity = GetVelocity () * 10;
	}

	public Vector3 GetVelocity () {
		return _tCurrentPos - _tLastPos;
	}
}
