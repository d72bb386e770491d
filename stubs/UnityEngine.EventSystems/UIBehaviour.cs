// Stand-in of Unity's UIBehaviour: the base of the UI components, with the magic methods they override.
namespace UnityEngine.EventSystems;

public abstract class UIBehaviour : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
