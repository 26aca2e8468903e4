// Stand-in for UnityEngine.AI: NavMeshAgent holds the velocity the game gives it (no navigation mesh, no movement).
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        public Vector3 velocity { get; set; }
    }
}
