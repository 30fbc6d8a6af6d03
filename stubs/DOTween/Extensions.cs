// Stand-in for DOTween (DG.Tweening): the shortcut, settings and control extension methods the
// game calls. Each shortcut tweens its target component's value; the target is what DOKill and
// DOTween.IsTweening look for.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener V3(Component target, Vector3 end, float duration, Func<Vector3> get, Action<Vector3> set, bool snapping = false)
		{
			return DOTween.Add(new VectorTweener(target, duration, new[] { end.x, end.y, end.z },
				() => { Vector3 v = get(); return new[] { v.x, v.y, v.z }; },
				v => set(new Vector3(v[0], v[1], v[2]))) { snapping = snapping });
		}

		static Tweener V2(Component target, Vector2 end, float duration, Func<Vector2> get, Action<Vector2> set, bool snapping = false)
		{
			return DOTween.Add(new VectorTweener(target, duration, new[] { end.x, end.y },
				() => { Vector2 v = get(); return new[] { v.x, v.y }; },
				v => set(new Vector2(v[0], v[1]))) { snapping = snapping });
		}

		static Tweener F(Component target, float end, float duration, Func<float> get, Action<float> set, bool snapping = false)
		{
			return DOTween.Add(new VectorTweener(target, duration, new[] { end },
				() => new[] { get() }, v => set(v[0])) { snapping = snapping });
		}

		static Tweener Rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local)
		{
			if (mode == RotateMode.LocalAxisAdd)
				return DOTween.Add(new AxisAddTweener(t, end, duration));
			Tweener r = local
				? V3(t, end, duration, () => t.localEulerAngles, v => t.localEulerAngles = v)
				: V3(t, end, duration, () => t.eulerAngles, v => t.eulerAngles = v);
			((VectorTweener)r).rotateMode = mode;
			return r;
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, endValue, duration, () => target.position, v => target.position = v, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, endValue, duration, () => target.localPosition, v => target.localPosition = v, snapping);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, endValue, duration, () => target.localPosition.x,
				x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, endValue, duration, () => target.localPosition.y,
				y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, snapping);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, endValue, duration, () => target.localPosition.z,
				z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, snapping);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, false);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, endValue, duration, mode, true);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return V3(target, endValue, duration, () => target.localScale, v => target.localScale = v);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return F(target, endValue, duration, () => target.localScale.x,
				x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; });
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return F(target, endValue, duration, () => target.localScale.y,
				y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; });
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return V2(target, endValue, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, snapping);
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return V2(target, endValue, duration, () => target.sizeDelta, v => target.sizeDelta = v, snapping);
		}

		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return F(target, endValue, duration, () => target.color.a,
				a => { Color c = target.color; c.a = a; target.color = c; });
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return F(target, endValue, duration, () => target.alpha, a => target.alpha = a);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return F(target, endValue, duration, () => target.volume, v => target.volume = v);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}

	public static class TweenSettingsExtensions
	{
		/// <summary>
		/// DOTween's settings methods return a null or killed tween untouched; these dereference a
		/// null tween, which throws NullReferenceException, and they still change a killed one.
		/// </summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

		/// <summary>
		/// DOTween turns 0 loops into 1, but here the value is stored as given, so 0 makes
		/// FullDuration 0 and the first Advance jumps to the end value and completes.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
	}

	// Control calls; a null tween is ignored, as is a tween nested in a sequence.
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null) t.KillTween(complete);
		}

		public static void Complete(this Tween t)
		{
			if (t != null) t.CompleteTween();
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.active && t.isComplete;
		}
	}
}
