/*
 * Builds a chain of sphere rigidbodies linked by spring joints, starting from this object, and
 * wraps it in a tube mesh that is rebuilt every frame. Start schedules InitializeTentacle and
 * InitializeMesh one second later, and Update does nothing until both have run. InitializeTentacle
 * creates the cells, hangs a hand on the last one, parents the first two cells to _Parent and
 * starts Tensing, which runs TensTentacle once per physics step. Setting CellDistanceAim restarts
 * UpdatingDistance, which eases the joint lengths toward the new value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR.InteractionSystem;

public class Tentacle : MonoBehaviour {

	//The distance between all parts. The normal amount of tension.
	public float CellDistance = 1;
	public PhysicMaterial TentaclePHMat;
	public ViveGrip_ControllerHandler _GripControl;

	#region Parameters
	private float cellDistanceAim;
	/// <summary>
	/// Stopping before starting keeps only one easing running. In Start the aim equals
	/// CellDistance, so the coroutine ends before its first step and never reads the joint array,
	/// which does not exist yet.
	/// </summary>
	public float CellDistanceAim {
		get { return cellDistanceAim; }
		set {
			cellDistanceAim = value;
			StopCoroutine ("UpdatingDistance");
			StartCoroutine ("UpdatingDistance");
		}
	}
	/// <summary>
	/// Computed as 4π(CellSize/2)², so CellSize 2 gives about 12.57. It sets each cell's mass and
	/// scales every tension and orient force.
	/// </summary>
	private float CellWeight;

	[Range (2, 100)] public int TentacleLength = 5;
	public float CellSize = 2;
	public float TensForce = 8f;
	public float SpringForce = 1000f;
	public float OrientForce = 10f;
	public float CellDrag = 0.1f;
	public float CellAngularDrag = 0.01f;

	private Vector3 Aim;

	[HideInInspector]
	public TentacleCell [] TentacleCells; //This class is a script placed on each GameObject in this array
	GameObject [] TentacleGOs;
	[HideInInspector]
	public Rigidbody [] TentacleRBs;
	SphereCollider [] TentacleSCs;
	SpringJoint [] TentacleSJs;
	private Vector3 SpawnVec;
	#endregion

	#region Mesh Params

	public MeshRenderer _tMeshRnd;
	public MeshFilter _tMeshFilter;
	public Mesh _tMesh;

	private int _iVertexPerNodeNB = 8;

	public Material TentacleMat;
	public Transform _tHelper;

	public GameObject _tSndTriggerPrefab;

	public Transform _Parent;
	#endregion

	public GameObject HandPrefab;
	public ViveGrip_GripPoint _VGP;
	// Use this for initialization
	void Start () {
		Invoke ("InitializeTentacle", 1);
		Invoke ("InitializeMesh", 1);
		CellDistanceAim = CellDistance;

		_tHelper = new GameObject (name + "_buildHelper").transform;
		_tHelper.SetParent (transform);
	}

	private void Update() {
		if (TentacleCells == null || TentacleRBs == null || _tMesh == null)
			return;
		UpdateMesh (TentacleCells);
		// The touchpad's y pushes the tip along _Parent's forward and its x along _Parent's right,
		// scaled by 5.
		TentacleRBs [TentacleLength - 1].AddForce ((_Parent.forward * _GripControl.Device ().GetAxis (Valve.VR.EVRButtonId.k_EButton_Axis0).y +
		_Parent.right * _GripControl.Device ().GetAxis (Valve.VR.EVRButtonId.k_EButton_Axis0).x) * 5f);
	}

	//Create the Tentacle and each part
	void InitializeTentacle () {
		SpawnVec = Vector3.up;
		CellWeight = 4 * Mathf.PI * Mathf.Pow (CellSize * 0.5f, 2);

		//Create Arrays for Instantiation
		TentacleGOs = new GameObject[TentacleLength];
		TentacleRBs = new Rigidbody[TentacleLength];
		TentacleSCs = new SphereCollider[TentacleLength];
		TentacleSJs = new SpringJoint[TentacleLength];
		TentacleCells = new TentacleCell[TentacleLength];

		//Start with the part this script is a part of
		TentacleGOs [0] = gameObject;
		TentacleRBs [0] = TentacleGOs [0].GetComponent<Rigidbody> ();
		TentacleRBs [0].mass = CellWeight;
		TentacleRBs [0].drag = CellDrag;
		TentacleRBs [0].angularDrag = CellAngularDrag;
		TentacleRBs [0].isKinematic = true;

		transform.localScale = Vector3.one;

		TentacleCells [0] = TentacleGOs [0].AddComponent<TentacleCell> ();
		TentacleCells [0].Index = 0;
		TentacleCells [0].BaseTentacle = this;
		TentacleCells [0].RB = TentacleRBs [0];
		TentacleCells [0].CC = TentacleSCs [0];

		//Proceed to Instantiate, make current part a child of the previous
		for (int a = 1; a < TentacleLength; a++) {
			TentacleGOs [a] = new GameObject ();
			TentacleGOs [a].name = "Tentacle" + a.ToString ();
			TentacleGOs [a].layer = 8;

			// Cells stack along SpawnVec one rest length apart: with CellSize 2 and CellDistance
			// 1, cell 3 starts 6 units above the base.
			TentacleGOs [a].transform.position = TentacleGOs [a - 1].transform.position + SpawnVec * CellSize * CellDistance;
			TentacleGOs [a].transform.localScale = Vector3.one;

			TentacleRBs [a] = TentacleGOs [a].AddComponent<Rigidbody> ();
			TentacleRBs [a].mass = CellWeight;
			TentacleRBs [a].drag = CellDrag;
			TentacleRBs [a].angularDrag = CellAngularDrag;
			TentacleRBs [a].collisionDetectionMode = CollisionDetectionMode.Continuous;
			TentacleRBs [a].interpolation = RigidbodyInterpolation.Interpolate;

			TentacleSCs [a] = TentacleGOs [a].AddComponent<SphereCollider> ();
			// Collider radius is half of CellSize, as for the mesh ring, so cells one rest length
			// apart touch without overlapping.
			TentacleSCs [a].radius = CellSize * 0.5f;
			TentacleSCs [a].sharedMaterial = TentaclePHMat;

			TentacleSJs [a] = TentacleGOs [a].AddComponent<SpringJoint> ();
			// Equal min and max make the spring pull each cell toward exactly one rest length from
			// the previous one.
			TentacleSJs [a].minDistance = CellSize * CellDistance;
			TentacleSJs [a].maxDistance = CellSize * CellDistance;
			TentacleSJs [a].enableCollision = true;
			TentacleSJs [a].enablePreprocessing = false;
			TentacleSJs [a].connectedBody = TentacleRBs [a - 1];
			TentacleSJs [a].tolerance = 0.025f;
			TentacleSJs [a].damper = 0.1f;
			TentacleSJs [a].spring = SpringForce;

			TentacleCells [a] = TentacleGOs [a].AddComponent<TentacleCell> ();
			TentacleCells [a].Index = a;
			TentacleCells [a].Size = CellSize;
			TentacleCells [a].BaseTentacle = this;
			TentacleCells [a].RB = TentacleRBs [a];
			TentacleCells [a].CC = TentacleSCs [a];
			TentacleCells [a].DJ = TentacleSJs [a];
			// Sound triggers go on cells 2, 5, 8 and so on, each named with its cell index.
			if (a % 3 == 2) {
				GameObject soundTrigger = Instantiate (_tSndTriggerPrefab, TentacleGOs [a].transform, false);
				soundTrigger.name = string.Format ("{0}_{1}{2}", name, soundTrigger.name, a);
			}
		}
		GameObject _hand = Instantiate (HandPrefab, Vector3.zero, Quaternion.identity);
		_hand.transform.SetParent (TentacleGOs [TentacleLength - 1].transform);
		_hand.transform.localRotation = Quaternion.identity;
		_hand.transform.localPosition = Vector3.zero;
		_hand.transform.localScale = Vector3.one * CellSize * 0.5f;
		
		if (_hand.GetComponent<GrabObject> ()){
			_hand.GetComponent<GrabObject> ()._GripControl = _VGP.controller;
		}

		transform.SetParent (_Parent);
		transform.localPosition = Vector3.zero;

		// Cell 1 is also parented to _Parent and placed CellSize behind it, so the base and its
		// neighbour both follow the controller and set the direction the chain leaves in.
		TentacleGOs [1].transform.SetParent (_Parent);
		TentacleGOs [1].transform.position = _Parent.transform.position + _Parent.transform.forward * -CellSize;

		StartCoroutine ("Tensing");
	}
	void TensTentacle () {
		for (int a = 1; a < TentacleLength - 1; a++) {
			Vector3 posPre = TentacleGOs [a - 1].transform.position;
			Vector3 posCur = TentacleGOs [a].transform.position;
			Vector3 posNex = TentacleGOs [a + 1].transform.position;

			// dir is the cell's offset from the midpoint of its neighbours. The cell gets twice
			// the force along dir and each neighbour once against it, so the forces sum to zero.
			// With an offset of 0.5 up, TensForce 8 and CellWeight 12.57, that is about 100.5 up
			// and 50.3 down on each neighbour.
			Vector3 range = (posNex + posPre) * 0.5f;
			Vector3 dir = posCur - range;
			TentacleRBs [a].AddForce (dir * TensForce * 2 * CellWeight);
			TentacleRBs [a - 1].AddForce (-dir * TensForce * CellWeight);
			TentacleRBs [a + 1].AddForce (-dir * TensForce * CellWeight);
		}
	}

	void InitializeMesh () {
		GameObject mO = new GameObject ();
		_tMeshRnd = mO.AddComponent<MeshRenderer> ();
		_tMeshFilter = mO.AddComponent<MeshFilter> ();
		_tMesh = _tMeshFilter.mesh;
		_tMeshRnd.material = TentacleMat;
	}
	void UpdateMesh (TentacleCell[] Cells) {
		if (Cells.Length < 3)
			return;
		List<Vector3> VertexList = new List<Vector3> ();
		List<int> TriangsList = new List<int> ();
		Vector3 prevPos = Vector3.up;
		_tMesh.Clear ();
		for (int a = 0; a < Cells.Length; a++) {
			float r = Cells [a].Size * 0.5f;
			Vector3 tPos = Cells [a].transform.position;

			// The first ring takes the base cell's rotation. Each middle ring looks from the
			// previous cell to the next, using the previous ring's first-vertex offset as the up
			// hint so the rings do not twist. The last ring keeps the orientation of the one
			// before it.
			if (a < 1) {
				_tHelper.rotation = Cells [0].transform.rotation;
			} else if (a < Cells.Length - 1) {
				_tHelper.position = Cells [a - 1].transform.position;
				_tHelper.LookAt (Cells [a + 1].transform.position, prevPos);
			} 
			for (int b = 0; b < _iVertexPerNodeNB; b++) {
				// b = 0 gives angle π/2, so cos is 0 and sin is 1: each ring's first vertex sits r
				// along _tHelper.up, and prevPos reads that offset.
				float angle = (Mathf.PI * 2) / _iVertexPerNodeNB * b + Mathf.PI * 0.5f;
				tPos = Cells [a].transform.position;
				tPos -= _tHelper.right * Mathf.Cos (angle) * r;
				tPos += _tHelper.up * Mathf.Sin (angle) * r;

				VertexList.Add (tPos);

			}
			prevPos = VertexList [a * _iVertexPerNodeNB] - Cells [a].transform.position;

		}
		// Ring a's vertex b has index a * 8 + b. Each quad joins vertices b and b + 1 of this ring
		// to the same pair on the next ring, with % wrapping 7 back to 0. Five cells give 40
		// vertices and 64 triangles.
		for (int a = 0; a < Cells.Length - 1; a++) {
			for (int b = 0; b < _iVertexPerNodeNB; b++) {
				int[] iVerts = new int[4];
				iVerts [0] = a * _iVertexPerNodeNB + (b) % _iVertexPerNodeNB;
				iVerts [1] = a * _iVertexPerNodeNB + (b + 1) % _iVertexPerNodeNB;
				iVerts [2] = iVerts [0] + _iVertexPerNodeNB;
				iVerts [3] = iVerts [1] + _iVertexPerNodeNB;
				TriangsList.AddRange (new int[]{ iVerts [0], iVerts [2], iVerts [1] });
				TriangsList.AddRange(new int[]{ iVerts [1], iVerts [2], iVerts [3] });
			}
		}
		_tMesh.vertices = VertexList.ToArray ();

		_tMesh.triangles = TriangsList.ToArray ();
		_tMesh.RecalculateNormals ();
	}

	void OrientTentacle () {
		Vector2 posFirst = TentacleGOs [0].transform.position;
		Vector2 posSecnd = TentacleGOs [1].transform.position;
		Vector2 axis;
		float dot;
		// axis is the segment from cell 0 to cell 1 turned 90° counter-clockwise, in x and y only.
		// The two cells are pushed opposite ways along it, in proportion to how far transform.up
		// leans along it.
		axis = new Vector2 (-(posSecnd.y - posFirst.y),
			posSecnd.x - posFirst.x).normalized;
		dot = Vector2.Dot (transform.up, axis);
		TentacleRBs [0].AddForce ((-(axis * dot) * TensForce * OrientForce * TentacleLength * CellWeight));
		TentacleRBs [1].AddForce (((axis * dot) * TensForce * OrientForce * TentacleLength * CellWeight));
	}

	float CalculateAimDot () {
		Vector3 dir = transform.up;
		// yDot is mapped from [-1, 1] to [0, 1] by (yDot + 1) / 2, and xDot picks the sign by
		// side. An aim straight above gives 0, and one straight below gives magnitude 1.
		Vector3 aimDir = (transform.position - Aim).normalized;
		float xDot = Vector2.Dot (-dir, new Vector2 (-aimDir.y, aimDir.x));
		float yDot = Vector2.Dot (-dir, -aimDir);
		float dot = (xDot < 0) ? (yDot + 1) / 2 : -(yDot + 1) / 2;
		return -dot;
	}

	IEnumerator Tensing () {
		while (true) {
			TensTentacle ();
			yield return new WaitForFixedUpdate ();
		}
	}

	IEnumerator UpdatingDistance () {
		// Each fixed step closes 10% of the remaining gap. Easing from 1 to 2 leaves a gap of
		// 0.9^n, which drops to about 0.098 after 22 steps. The joints here may stretch to twice
		// the rest length.
		while (Mathf.Abs (CellDistance - CellDistanceAim) > 0.1f) {
			CellDistance = Mathf.Lerp (CellDistance, CellDistanceAim, 0.1f);
			for (int a = 1; a < TentacleLength; a++) {
				TentacleSJs [a].minDistance = CellSize * CellDistance;
				TentacleSJs [a].maxDistance = CellSize * CellDistance * 2;
			}
			yield return new WaitForFixedUpdate ();
		}
	}
}
