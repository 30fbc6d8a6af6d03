// Stand-in for the Unity engine (UI/media): UI graphics (Graphic, Image, RawImage); they hold what they show, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		// Part of the texture shown, in 0..1 texture coordinates.
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// Sizes the rect to the shown part of the texture in pixels.
		public void SetNativeSize()
		{
			if (texture == null)
				return;
			var rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
		}
	}
}
