// Stands in for UnityEngine.ParticleSystem: no particles; it keeps what the game sets.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;

        public Color startColor { get; set; } = Color.white;

        public float startRotation { get; set; }
    }
}
