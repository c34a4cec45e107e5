// Stand-in for the Unity engine's physics components. No motion is simulated: a Rigidbody keeps its
// settings and velocity, forces change the velocity by their ForceMode over one step, and joints
// keep their settings. Contacts between triggers are found by PlayerLoop.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode != ForceMode.VelocityChange)
                force = force / mass;
            velocity += mode == ForceMode.Force ? force * Time.fixedDeltaTime : force;
        }

        /// <summary>
        /// The turn such a push would give is not simulated.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        public void MovePosition(Vector3 position) => transform.position = position;

        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public bool enableCollision, enablePreprocessing;
    }

    public class SpringJoint : Joint
    {
        public float spring, damper, minDistance, maxDistance, tolerance;
    }

    public class ConfigurableJoint : Joint
    {
    }

    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;

        /// <summary>
        /// The nearest Rigidbody on this object or a parent.
        /// </summary>
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody>() is Rigidbody body)
                        return body;
                }
                return null;
            }
        }

        internal bool Live => enabled && gameObject.activeInHierarchy;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }
}
