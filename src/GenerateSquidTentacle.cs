/*
 * Builds a chain of NumberofNodes copies of _ModelJoint at Start, each one unit along the previous
 * link's forward, and joins each copy to the Rigidbody of the link before it, the first to this
 * object's own Rigidbody.
 */
using UnityEngine;

public class GenerateSquidTentacle : MonoBehaviour
{
    public ConfigurableJoint _ModelJoint;
    public int NumberofNodes = 10;
    // Start is called before the first frame update
    void Start()
    {
		ConfigurableJoint PreviousNode;
		ConfigurableJoint Node = GameObject.Instantiate(_ModelJoint);
		Node.gameObject.transform.position = transform.position + transform.forward;
		Node.connectedBody = GetComponent<Rigidbody>();
		PreviousNode = Node;
		// Starts at 1 because the first link is already made, so NumberofNodes 10 gives 10 joints;
		// a value of 1 or less still gives one.
		for (int i = 1; i < NumberofNodes; i++)
		{
			Node = GameObject.Instantiate(_ModelJoint);
			Node.gameObject.transform.position = PreviousNode.transform.position + PreviousNode.transform.forward;
			Node.connectedBody = PreviousNode.GetComponent<Rigidbody>();
			PreviousNode = Node;
		}
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
