/*
 * A per-cell record that links a tentacle segment to its owner, its index, its size and its
 * physics components.
 */
using UnityEngine;

public class TentacleCell : MonoBehaviour {

	public Tentacle BaseTentacle;
	public int Index;
	public float Size;
	public Rigidbody RB;
	public SphereCollider CC;
	public SpringJoint DJ;
}
