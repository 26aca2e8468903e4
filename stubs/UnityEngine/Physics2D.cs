// Stand-in for UnityEngine's 2D physics types, without a solver: bodies and colliders hold what the game sets
// (velocity, position, flags, shapes); queries (Physics2D.Raycast, Cast, IsTouching, GetContacts) find nothing
// and answer 0 / false / an empty hit, and no collision or trigger messages are sent.
namespace UnityEngine
{
    public sealed class PhysicsMaterial2D : Object
    {
    }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// Only Sleep and WakeUp change this flag, so a sleeping body stays asleep here until
        /// WakeUp is called, whereas Unity's solver also wakes a sleeping body, for example on a
        /// contact.
        /// </summary>
        private bool awake = true;

        public Vector2 velocity { get; set; }

        public float angularVelocity { get; set; }

        public bool simulated { get; set; } = true;

        public bool isKinematic { get; set; }

        // The body's position is its transform's position (z is kept).
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // Without a solver the body is where it is asked to go at once.
        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public bool IsSleeping()
        {
            return !awake;
        }

        public void Sleep()
        {
            awake = false;
        }

        public void WakeUp()
        {
            awake = true;
        }

        public bool IsTouching(ContactFilter2D contactFilter)
        {
            return false;
        }

        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return 0;
        }

        public int GetContacts(ContactFilter2D contactFilter, Collider2D[] colliders)
        {
            return 0;
        }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            return 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public bool usedByEffector { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        // As in Unity: the Rigidbody2D on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            return 0;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;
        public bool useNormalAngle;
        public float minNormalAngle;
        public float maxNormalAngle;

        public void SetNormalAngle(float minNormalAngle, float maxNormalAngle)
        {
            this.minNormalAngle = minNormalAngle;
            this.maxNormalAngle = maxNormalAngle;
            useNormalAngle = true;
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D hitCollider;

        public Collider2D collider => hitCollider;

        public Rigidbody2D rigidbody => hitCollider != null ? hitCollider.attachedRigidbody : null;

        public Transform transform => hitCollider != null ? hitCollider.transform : null;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.hitCollider != null;
        }
    }

    public struct ContactPoint2D
    {
        private Collider2D otherCollider;
        private Vector2 contactPoint;

        public Vector2 point => contactPoint;

        public Rigidbody2D rigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;
    }

    public class Collision2D
    {
        private Collider2D otherCollider;

        public Rigidbody2D rigidbody => otherCollider != null ? otherCollider.attachedRigidbody : null;

        public GameObject gameObject => otherCollider != null ? otherCollider.gameObject : null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return default;
        }
    }
}
