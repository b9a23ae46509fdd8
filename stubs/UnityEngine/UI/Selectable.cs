// Stand-in for UnityEngine.UI's Selectable and UnityEngine.EventSystems' UIBehaviour (Unity is not
// available here): state holders, nothing is drawn.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
