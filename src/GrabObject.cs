using UnityEngine;

/// <summary>
/// Holds a grabbable object with a spring joint on a kinematic child of the hand while the trigger
/// is pressed.
/// </summary>
public class GrabObject : MonoBehaviour
{
    public ViveGrip_ControllerHandler _GripControl;
    public GameObject jointObject; // si temporaire
    public SpringJoint joint;//là si ça termine en joint

    public GameObject _Grabbed;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Releasing the trigger destroys the helper, and with it the spring joint, which frees the
        // held object.
        if (_Grabbed && _GripControl && !_GripControl.Device().GetPress(SteamVR_Controller.ButtonMask.Trigger))
        {
            Destroy(jointObject);
            _Grabbed = null;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.GetComponent<ViveGrip_Grabbable>())
        {
            // Grabs only when nothing is held and no joint is assigned, so one hand holds one
            // object.
            if (_GripControl && _GripControl.Device().GetPress(SteamVR_Controller.ButtonMask.Trigger) && !joint && !_Grabbed)
            {
                // Creating new object with rigidbody on it (temporaire).
                GameObject newObject = new GameObject("ViveGrip Joint");
                // The helper sits at the hand's origin and follows it as a child.
                newObject.transform.parent = this.transform;
                newObject.transform.localPosition = Vector3.zero;
                newObject.transform.localScale = Vector3.one;
                newObject.transform.rotation = Quaternion.identity;
                Rigidbody rb = newObject.AddComponent<Rigidbody>();
                rb.useGravity = false;
                // Kinematic and without gravity, so the helper moves only with the hand and the
                // spring pulls the object toward it.
                rb.isKinematic = true;
                jointObject = newObject;

                Rigidbody joinedRb = other.gameObject.GetComponent<Rigidbody>();

                // Objects without a Rigidbody are still marked held but are not pulled.
                if (joinedRb != null)
                {
                    // Adding SpringJoint component to temporaire object then connecting it to grabbed object.
                    SpringJoint newJoint = jointObject.AddComponent<SpringJoint>();
                    newJoint.spring = 1000.0f;
                    newJoint.connectedBody = joinedRb;
                }

                // Setting variables.
                _Grabbed = other.gameObject;
            }
        }
    }
    /// <summary>
    /// Same grab as in OnTriggerStay, so a press made before entering still grabs on the first
    /// contact.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<ViveGrip_Grabbable>())
        {
            if (_GripControl && _GripControl.Device().GetPress(SteamVR_Controller.ButtonMask.Trigger) && !joint && !_Grabbed)
            {
                // Creating new object with rigidbody on it (temporaire).
                GameObject newObject = new GameObject("ViveGrip Joint");
                newObject.transform.parent = this.transform;
                newObject.transform.localPosition = Vector3.zero;
                newObject.transform.localScale = Vector3.one;
                newObject.transform.rotation = Quaternion.identity;
                Rigidbody rb = newObject.AddComponent<Rigidbody>();
                rb.useGravity = false;
                rb.isKinematic = true;
                jointObject = newObject;

                Rigidbody joinedRb = other.gameObject.GetComponent<Rigidbody>();

                if (joinedRb != null)
                {
                    // Adding SpringJoint component to temporaire object then connecting it to grabbed object.
                    SpringJoint newJoint = jointObject.AddComponent<SpringJoint>();
                    newJoint.spring = 1000.0f;
                    newJoint.connectedBody = joinedRb;
                }

                // Setting variables.
                _Grabbed = other.gameObject;
            }
        }
    }
}
