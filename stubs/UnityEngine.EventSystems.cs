// Stand-in for the Unity engine's event system (namespace UnityEngine.EventSystems): not Unity, the
// pointer interface that the host's tap calls.
namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
