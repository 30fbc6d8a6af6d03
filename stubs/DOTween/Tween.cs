// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences.
// A tween waits its delay, then moves along its own timeline (duration * loops); start values are
// read when it first renders. Sequences place nested tweens (their delays become offsets) and
// callbacks on a timeline and render them as the playhead passes. Completed root tweens are killed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target;
		internal float delay, elapsedDelay;
		internal float duration;
		internal int loops = 1; // -1: endless
		internal LoopType loopType;
		internal Ease ease;
		public float easeOvershootOrAmplitude = 1.70158f;
		internal bool isRelative;
		internal bool active = true, isComplete;
		internal Sequence parent;
		internal float position;
		internal TweenCallback onComplete, onKill;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

		internal bool Backward(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }

		// Renders the tween at pos on its own timeline (0..FullDuration, delay excluded).
		internal abstract void Goto(float pos);

		internal abstract bool TargetLost();

		// Next lap of an Incremental parent: carry on from the current value.
		internal abstract void Reincrement();

		internal void Advance(float dt)
		{
			if (!active || isComplete) return;
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
			}
			float to = position + dt;
			bool done = to >= FullDuration;
			if (done) to = FullDuration;
			Goto(to);
			if (done && active) Finish();
		}

		internal void Finish()
		{
			isComplete = true;
			DOTween.Remove(this);
			if (onComplete != null) onComplete();
			DoKill();
		}

		internal void KillTween(bool complete)
		{
			if (!active || parent != null) return;
			if (complete) CompleteTween();
			DoKill();
		}

		internal void CompleteTween()
		{
			if (!active || parent != null || loops < 0 || isComplete) return;
			elapsedDelay = delay;
			Goto(FullDuration);
			if (active) Finish();
		}

		internal virtual void DoKill()
		{
			if (!active) return;
			active = false;
			DOTween.Remove(this);
			if (onKill != null) onKill();
		}

		internal static bool Lost(object target)
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}
	}

	public abstract class Tweener : Tween
	{
		bool started, keepChange;

		internal override void Goto(float pos)
		{
			if (!started || keepChange)
			{
				Startup(keepChange);
				started = true;
				keepChange = false;
			}
			int k = 0;
			float t = 1f;
			if (duration > 0f)
			{
				k = (int)Math.Floor(pos / duration);
				if (loops >= 0 && k >= loops) k = loops - 1;
				t = Math.Min(1f, Math.Max(0f, (pos - k * duration) / duration));
			}
			else if (loops > 0) k = loops - 1;
			if (Backward(k)) t = 1f - t;
			float e = DOTween.Evaluate(ease, t, easeOvershootOrAmplitude);
			Apply(loopType == LoopType.Incremental ? k + e : e);
			position = pos;
		}

		internal override bool TargetLost() { return Lost(target); }

		internal override void Reincrement() { keepChange = started; }

		// Reads the start value; with keepChange only the start moves, the change stays.
		internal abstract void Startup(bool keepChange);

		// Sets the value at start + change * p.
		internal abstract void Apply(float p);
	}

	// Tweens any value seen as a few floats (float, Vector2/3, one axis, alpha, RectOffset, Euler angles).
	internal sealed class VectorTweener : Tweener
	{
		readonly float[] endValue;
		readonly Func<float[]> get;
		readonly Action<float[]> set;
		float[] start, change;
		internal bool snapping;
		internal RotateMode? rotateMode;

		internal VectorTweener(object target, float duration, float[] endValue, Func<float[]> get, Action<float[]> set)
		{
			this.target = target;
			this.duration = duration;
			this.endValue = endValue;
			this.get = get;
			this.set = set;
		}

		internal override void Startup(bool keepChange)
		{
			start = get();
			if (keepChange) return;
			change = new float[start.Length];
			for (int i = 0; i < start.Length; i++)
			{
				change[i] = isRelative ? endValue[i] : endValue[i] - start[i];
				// Fast: the shortest way round each axis.
				if (rotateMode == RotateMode.Fast && !isRelative)
					change[i] = ((change[i] % 360f) + 540f) % 360f - 180f;
			}
		}

		internal override void Apply(float p)
		{
			float[] v = new float[start.Length];
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = start[i] + change[i] * p;
				if (snapping) v[i] = (float)Math.Round(v[i]);
			}
			set(v);
		}
	}

	// RotateMode.LocalAxisAdd: turns by the given Euler angles on top of the start rotation.
	internal sealed class AxisAddTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3 by;
		Quaternion start;

		internal AxisAddTweener(Transform transform, Vector3 by, float duration)
		{
			this.target = transform;
			this.transform = transform;
			this.by = by;
			this.duration = duration;
		}

		internal override void Startup(bool keepChange)
		{
			start = transform.localRotation;
		}

		internal override void Apply(float p)
		{
			transform.localRotation = start * Quaternion.Euler(by * p);
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public Tween tween;
			public TweenCallback callback;
			public float start;
			public float End { get { return tween == null ? start : start + tween.FullDuration; } }
		}

		readonly List<Item> items = new List<Item>();
		float lastInsert;
		bool begun, fresh;
		int curLoop;
		float curLocal;

		internal Sequence() { }

		public Sequence Append(Tween t) { return Insert(duration, t); }

		public Sequence Join(Tween t) { return Insert(lastInsert, t); }

		public Sequence Insert(float atPosition, Tween t)
		{
			// DOTween refuses, with a warning, a tween that is killed or already nested, but
			// Insert here takes it anyway, so a tween put in two sequences is rendered by both.
			DOTween.Remove(t);
			t.parent = this;
			atPosition += t.delay;
			t.delay = t.elapsedDelay = 0f;
			if (t.loops < 0) t.loops = 1;
			lastInsert = atPosition;
			items.Add(new Item { tween = t, start = atPosition });
			duration = Math.Max(duration, atPosition + t.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			lastInsert = duration;
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			items.Add(new Item { callback = callback, start = duration });
			return this;
		}

		internal override bool TargetLost()
		{
			foreach (Item i in items)
				if (i.tween != null && i.tween.TargetLost()) return true;
			return false;
		}

		internal override void Reincrement()
		{
			foreach (Item i in items)
				if (i.tween != null) i.tween.Reincrement();
			begun = false;
		}

		internal override void DoKill()
		{
			if (!active) return;
			foreach (Item i in items)
				if (i.tween != null) i.tween.DoKill();
			base.DoKill();
		}

		float LoopStart(int loop) { return Backward(loop) ? duration : 0f; }

		float LoopEnd(int loop) { return Backward(loop) ? 0f : duration; }

		internal override void Goto(float pos)
		{
			if (!begun)
			{
				begun = fresh = true;
				curLoop = 0;
				curLocal = 0f;
			}
			int k = 0;
			float c = duration;
			if (duration > 0f)
			{
				k = (int)Math.Floor(pos / duration);
				c = pos - k * duration;
				if (loops >= 0 && k >= loops) { k = loops - 1; c = duration; }
			}
			else if (loops > 0) k = loops - 1;
			float local = Backward(k) ? duration - c : c;

			if (k > curLoop)
			{
				Move(curLocal, LoopEnd(curLoop));
				while (curLoop < k && active)
				{
					curLoop++;
					StartLoop();
					Move(curLocal, curLoop == k ? local : LoopEnd(curLoop));
				}
			}
			else if (k < curLoop)
			{
				Move(curLocal, LoopStart(curLoop));
				while (curLoop > k)
				{
					curLoop--;
					curLocal = LoopEnd(curLoop);
					Move(curLocal, curLoop == k ? local : LoopStart(curLoop));
				}
			}
			else Move(curLocal, local);
			position = pos;
		}

		void StartLoop()
		{
			fresh = true;
			if (loopType == LoopType.Restart)
			{
				if (duration > 0f) Move(duration, 0f); // rewinds the nested tweens to their start values
			}
			else if (loopType == LoopType.Incremental)
			{
				foreach (Item i in items)
					if (i.tween != null) i.tween.Reincrement();
				curLocal = 0f;
			}
		}

		// Moves the playhead inside one lap, rendering what it crosses in order; callbacks fire going forward.
		void Move(float from, float to)
		{
			if (to >= from)
			{
				bool first = fresh;
				fresh = false;
				for (int n = 0; n < items.Count && active; n++)
				{
					Item i = items[n];
					if (i.callback != null)
					{
						if ((first ? from <= i.start : from < i.start) && i.start <= to) i.callback();
					}
					else if (to >= i.start && from <= i.End)
						GotoNested(i, to);
				}
			}
			else
			{
				for (int n = items.Count - 1; n >= 0 && active; n--)
				{
					Item i = items[n];
					if (i.tween != null && to <= i.End && from >= i.start)
						GotoNested(i, to);
				}
				if (to <= 0f) fresh = true;
			}
			curLocal = to;
		}

		static void GotoNested(Item i, float local)
		{
			i.tween.Goto(Math.Min(i.tween.FullDuration, Math.Max(0f, local - i.start)));
		}
	}
}
