// Stand-in for UnityEngine.EventSystems: only UIBehaviour, the base of the UI components (as in Unity), so that
// GetComponent finds them as MonoBehaviours.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
