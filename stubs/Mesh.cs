// Stands in for UnityEngine.Mesh, MeshFilter, MeshRenderer and MeshCollider: a mesh keeps the arrays it
// is given; nothing is drawn and nothing collides.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }

        public Vector2[] uv { get; set; }

        public int[] triangles { get; set; }

        // Nothing here reads normals.
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshCollider : Component
    {
    }
}
