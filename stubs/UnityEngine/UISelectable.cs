// Stand-in for the Unity engine (UI/media): Selectable, Button (a click is onClick.Invoke()) and InputField (typing is setting text).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		Graphic target;

		// A button made in the editor comes with its Image as the target graphic.
		public Graphic targetGraphic
		{
			get { return target ?? (target = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>()); }
			set { target = value; }
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = string.Empty;
	}
}
