// Engine stand-in (not Unity's code): what OnCollisionEnter/Stay/Exit receive: the other collider, its
// body, the contact and the relative velocity.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }

        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }

        /// <summary>The other body's object, else the other collider's.</summary>
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }

        public Transform transform { get { return gameObject.transform; } }

        /// <summary>The other's velocity at the contact minus this one's.</summary>
        public Vector3 relativeVelocity { get; internal set; }

        public ContactPoint[] contacts { get; internal set; }

        public int contactCount { get { return contacts.Length; } }

        public ContactPoint GetContact(int index) { return contacts[index]; }
    }
}
