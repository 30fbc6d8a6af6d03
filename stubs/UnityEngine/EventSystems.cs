// Stand-in for the Unity engine (UI/media): UnityEngine.EventSystems, the base of UI components and pointer event data.
namespace UnityEngine.EventSystems
{
	// UI objects sit on RectTransforms.
	[RequireComponent(typeof(RectTransform))]
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		// Pointer movement since the last event.
		public Vector2 delta { get; set; }
	}
}
