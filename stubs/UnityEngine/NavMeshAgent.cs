// Stand-in for the Unity engine's NavMeshAgent: no navigation, a component only.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
    }
}
