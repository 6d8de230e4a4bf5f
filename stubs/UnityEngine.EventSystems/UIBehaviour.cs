// Stand-in for UnityEngine.EventSystems: only UIBehaviour, the base of the UI components (src names the namespace
// in a using-directive but uses none of its event interfaces).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}
