// Stand-in for the Unity engine (UI/media): RectTransform, a Transform with a rectangle laid out against its parent's rect.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		// Size beyond the span of the anchors.
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		Vector2 parentSize
		{
			get
			{
				var p = parent as RectTransform;
				return p == null ? Vector2.zero : p.rect.size;
			}
		}

		// The rectangle in local space, relative to the pivot.
		public Rect rect
		{
			get
			{
				Vector2 ps = parentSize;
				float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		// Point of the parent's rect (between the anchors, weighted by the pivot) that anchoredPosition counts from.
		Vector2 anchorReference
		{
			get
			{
				var p = parent as RectTransform;
				if (p == null)
					return Vector2.zero;
				Rect r = p.rect;
				return new Vector2(r.x + r.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
					r.y + r.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector3 lp = localPosition;
				Vector2 a = anchorReference;
				return new Vector2(lp.x - a.x, lp.y - a.y);
			}
			set
			{
				Vector2 a = anchorReference;
				localPosition = new Vector3(value.x + a.x, value.y + a.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 ap = anchoredPosition;
				return new Vector3(ap.x, ap.y, localPosition.z);
			}
			set
			{
				Vector2 a = anchorReference;
				localPosition = new Vector3(value.x + a.x, value.y + a.y, value.z);
			}
		}
	}
}
