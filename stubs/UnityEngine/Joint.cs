// Engine stand-in (not Unity's code): Joint, its anchors and connected body kept; it constrains nothing.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }

        public Vector3 anchor { get; set; }

        public Vector3 connectedAnchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;

        public Vector3 axis { get; set; } = Vector3.right;
    }
}
