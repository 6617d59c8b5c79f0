// Stands in for UnityEngine.Rigidbody (3D): there is no 3D physics; it keeps isKinematic.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }
}
