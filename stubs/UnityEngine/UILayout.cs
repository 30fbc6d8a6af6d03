// Stand-in for the Unity engine (UI/media): layout and scroll components; they hold their settings, children are not re-laid out.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public RectOffset() { }

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		// -1: not set.
		public virtual float preferredHeight { get; set; } = -1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		// Width divided by height.
		public float aspectRatio { get; set; } = 1f;
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow
	{
	}

	// The view is this object's rect; content is a child rect moved inside it.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }

		// 1 with the content's top at the view's top, 0 with its bottom at the view's bottom.
		public float verticalNormalizedPosition
		{
			get
			{
				Rect view = ((RectTransform)transform).rect;
				float contentMin = content.localPosition.y + content.rect.yMin;
				float hidden = content.rect.height - view.height;
				if (hidden <= 0f)
					return view.yMin > contentMin ? 1f : 0f;
				return (view.yMin - contentMin) / hidden;
			}
			set
			{
				Rect view = ((RectTransform)transform).rect;
				float contentMin = content.localPosition.y + content.rect.yMin;
				float hidden = content.rect.height - view.height;
				float target = view.yMin - value * hidden;
				Vector3 lp = content.localPosition;
				content.localPosition = new Vector3(lp.x, lp.y + target - contentMin, lp.z);
			}
		}
	}
}
