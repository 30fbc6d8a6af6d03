// Stand-in for DOTween (DG.Tweening): the static entry points, enums, eases and the hidden runner.
// Root tweens live in one list that a MonoBehaviour on the "[DOTween]" GameObject (made when a tween
// starts and none is alive) advances each frame with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}

namespace DG.Tweening
{
	using DG.Tweening.Core;

	public delegate void TweenCallback();

	public enum LoopType { Restart, Yoyo, Incremental }

	/// <summary>
	/// Has no WorldAxisAdd, which in DOTween comes just before LocalAxisAdd, so LocalAxisAdd's
	/// numeric value here is one lower than in the library.
	/// </summary>
	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	// Unset means the default ease, OutQuad.
	public enum Ease { Unset, Linear, InSine, OutSine, OutQuad, InOutQuad, InCubic, InExpo, OutExpo, InBack, OutBack, InOutBack, OutBounce }

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenComponent runner;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new VectorTweener(null, duration, new[] { endValue },
				() => new[] { getter() }, v => setter(v[0])));
		}

		public static Tweener To(DOGetter<RectOffset> getter, DOSetter<RectOffset> setter, RectOffset endValue, float duration)
		{
			return Add(new VectorTweener(null, duration, new float[] { endValue.left, endValue.right, endValue.top, endValue.bottom },
				() => { RectOffset r = getter(); return new float[] { r.left, r.right, r.top, r.bottom }; },
				v => setter(new RectOffset((int)Math.Round(v[0]), (int)Math.Round(v[1]), (int)Math.Round(v[2]), (int)Math.Round(v[3])))));
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static bool IsTweening(object targetOrId)
		{
			foreach (Tween t in tweens)
				if (t.active && ReferenceEquals(t.target, targetOrId)) return true;
			return false;
		}

		internal static int Kill(object target, bool complete)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.active && ReferenceEquals(t.target, target))
				{
					t.KillTween(complete);
					n++;
				}
			}
			return n;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			tweens.Add(t);
			if (runner == null)
				runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			return t;
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active || t.parent != null) continue;
				if (t.TargetLost()) t.DoKill();
				else t.Advance(dt);
			}
		}

		// Penner's ease curves, t in 0..1.
		internal static float Evaluate(Ease ease, float t, float c1 = 1.70158f)
		{
			float c2 = c1 * 1.525f, c3 = c1 + 1f;
			switch (ease)
			{
			case Ease.Linear: return t;
			case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
			case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
			case Ease.InCubic: return t * t * t;
			case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
			case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case Ease.InBack: return c3 * t * t * t - c1 * t * t;
			case Ease.OutBack: return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
			case Ease.InOutBack:
				return t < 0.5f
					? 2f * t * 2f * t * ((c2 + 1f) * 2f * t - c2) / 2f
					: ((2f * t - 2f) * (2f * t - 2f) * ((c2 + 1f) * (2f * t - 2f) + c2) + 2f) / 2f;
			case Ease.OutBounce:
				const float n1 = 7.5625f, d1 = 2.75f;
				if (t < 1f / d1) return n1 * t * t;
				if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
				if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
				t -= 2.625f / d1;
				return n1 * t * t + 0.984375f;
			default: return t * (2f - t); // OutQuad
			}
		}
	}
}
