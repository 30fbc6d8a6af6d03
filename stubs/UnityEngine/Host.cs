// Stand-in for the Unity engine: the player's frame loop (script messages, coroutines, Invoke, destroys), Time and
// Input. Host is the stand-in's own entry point for the host program and tests; it is not Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		// Share of each simulated frame slept in real time by Run/RunUntil, so network replies can arrive.
		public static float realTimeFactor = 0.1f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		internal static bool building;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at, rate;
			public int frame;
		}

		// Awake/OnEnable wait until build returns, so the host can link components first.
		public static void BuildScene(Action build)
		{
			building = true;
			try { build(); }
			finally { building = false; }
			// A scene's references all exist before the first Awake.
			foreach (var b in behaviours.ToArray())
				if (b.GetType().Assembly != engine)
					FillEngineFields(b);
			for (int i = 0; i < behaviours.Count; i++)
			{
				var b = behaviours[i];
				if (!b.awoken && !b.destroyed && b.go.activeInHierarchy)
					Wake(b);
			}
		}

		// Takes a built hierarchy out of the scene, as a prefab asset: it gets no messages, is not found and is no
		// scene root; Instantiate makes live copies of it. Call it inside BuildScene, once the hierarchy is built.
		public static T MakePrefab<T>(T original) where T : Object
		{
			var go = original as GameObject ?? (original as Component).go;
			foreach (var t in go.GetComponentsInChildren<Transform>(true))
			{
				objects.Remove(t.go);
				foreach (var c in t.go.components)
					if (c is MonoBehaviour b)
						behaviours.Remove(b);
			}
			return original;
		}

		// One frame.
		public static void Step(float dt = 1f / 30f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += dt;
			Input.NextFrame();
			foreach (var b in behaviours.ToArray())
				if (!b.started && Live(b))
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine)
						Start(b, routine, null);
				}
			Message("Update");
			RunCoroutines(false);
			foreach (var inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || inv.frame >= Time.frameCount || Time.time < inv.at)
					continue;
				if (inv.rate > 0)
					inv.at += inv.rate;
				else
					invokes.Remove(inv);
				if (Method(inv.owner.GetType(), inv.method, 0) == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else
					Call(inv.owner, inv.method);
			}
			Message("LateUpdate");
			foreach (var b in behaviours.ToArray())
				if (b.started && Live(b) && Method(b.GetType(), "OnPostRender", 0) != null)
				{
					var cam = b.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						Call(b, "OnPostRender");
				}
			RunCoroutines(true);
			while (toDestroy.Count > 0)
			{
				var o = toDestroy[0];
				toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (int n = (int)Math.Ceiling(seconds / dt - 1e-3); n > 0; n--)
			{
				Step(dt);
				Sleep(dt);
			}
		}

		// Steps frames until done() holds (true) or timeoutSeconds of frame time pass (false).
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			const float dt = 1f / 30f;
			for (float t = 0; !done(); t += dt)
			{
				if (t >= timeoutSeconds)
					return false;
				Step(dt);
				Sleep(dt);
			}
			return true;
		}

		static void Sleep(float dt) { Thread.Sleep(Math.Max(1, (int)(dt * 1000 * realTimeFactor))); }

		public static void SetPaused(bool paused)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed)
					Call(b, "OnApplicationPause", paused);
		}

		// Destroys every object and starts Time and Input over.
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				if (go.tr.parentT == null && !go.destroyed)
					DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			building = false;
			Time.Reset();
			Input.Reset();
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy; }

		static void Message(string name)
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && Live(b))
					Call(b, name);
		}

		// A method by name, public or not, declared on the type or a base below MonoBehaviour.
		internal static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name), out var m))
				return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == args)
					{
						m = mi;
						break;
					}
			return methods[(type, name)] = m;
		}

		// Calls a script message; an exception is logged and the frame goes on, as in Unity.
		internal static object Call(MonoBehaviour b, string name, params object[] args)
		{
			var m = Method(b.GetType(), name, args.Length);
			if (m == null)
				return null;
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b.GetType().Assembly != engine)
				FillEngineFields(b);
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabled && !b.destroyed && b.go.activeInHierarchy)
				Enable(b);
		}

		internal static void Enable(MonoBehaviour b)
		{
			if (b.onEnableCalled)
				return;
			b.onEnableCalled = true;
			Call(b, "OnEnable");
		}

		internal static void Disable(MonoBehaviour b)
		{
			if (!b.onEnableCalled)
				return;
			b.onEnableCalled = false;
			Call(b, "OnDisable");
		}

		// Null public/[SerializeField] fields of engine component types get a new child holding one, named after the field.
		static void FillEngineFields(MonoBehaviour b)
		{
			// Unity leaves such an unassigned field null, so code that reads it fails there but
			// not here. For example, a null public Transform field named pivot becomes the
			// transform of a new child GameObject named pivot, made before Awake runs. Abstract
			// types are left null, and so are Component, Behaviour and MonoBehaviour themselves.
			for (var t = b.GetType(); t.Assembly != engine; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(b) != null)
						continue;
					bool isObject = ft == typeof(GameObject);
					if (!isObject && !(typeof(Component).IsAssignableFrom(ft) && ft.Assembly == engine && !ft.IsAbstract
						&& ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour)))
						continue;
					var child = new GameObject(f.Name);
					child.tr.SetParent(b.transform, false);
					f.SetValue(b, isObject ? child : ft == typeof(Transform) ? child.tr : child.AddComponent(ft));
				}
		}

		// Called after go's activeInHierarchy may have changed from was.
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now == was)
				return;
			if (now)
			{
				Activated(go);
				return;
			}
			foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				Disable(b);
				StopWhere(c => c.owner == b);
			}
		}

		// Awake (first time) or OnEnable for the scripts of a hierarchy that has just become active.
		internal static void Activated(GameObject go)
		{
			foreach (var b in go.GetComponentsInChildren<MonoBehaviour>())
			{
				if (b.destroyed || !b.go.activeInHierarchy)
					continue;
				if (!b.awoken)
				{
					if (!building)
						Wake(b);
				}
				else if (b.enabled)
					Enable(b);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			if (o is GameObject go)
			{
				var all = go.GetComponentsInChildren<Component>(true);
				foreach (var c in all)
					if (c is MonoBehaviour b)
						Disable(b);
				foreach (var c in all)
					if (c is MonoBehaviour b && b.awoken)
						Call(b, "OnDestroy");
				go.tr.SetParentRaw(null);
				foreach (var c in all)
					Forget(c);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					Disable(b);
					if (b.awoken)
						Call(b, "OnDestroy");
				}
				c.go.components.Remove(c);
				Forget(c);
			}
			o.destroyed = true;
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is Transform)
			{
				c.go.destroyed = true;
				objects.Remove(c.go);
			}
			if (c is MonoBehaviour b)
			{
				behaviours.Remove(b);
				invokes.RemoveAll(i => i.owner == b);
				StopWhere(r => r.owner == b);
			}
		}

		// Coroutines

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopWhere(Predicate<Coroutine> match)
		{
			foreach (var c in coroutines)
				if (match(c))
					c.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.done && (c.wait is WaitForEndOfFrame) == endOfFrame && Ready(c))
					Resume(c);
			coroutines.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c)
		{
			if (c.wait is WaitForEndOfFrame)
				return true;
			if (c.frame >= Time.frameCount)
				return false;
			if (c.wait is WaitForSeconds w)
				return Time.time >= c.resumeAt;
			if (c.wait is WWW www)
				return www.isDone;
			if (c.wait is Coroutine child)
				return child.done;
			return true;
		}

		static void Resume(Coroutine c)
		{
			bool more = false;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); }
			if (c.done)
				return;
			if (!more)
			{
				c.done = true;
				// A parent waiting on this one goes on at once.
				var parent = c.parent;
				if (parent != null && !parent.done && parent.wait == c)
					Resume(parent);
				return;
			}
			object wait = c.routine.Current;
			c.frame = Time.frameCount;
			if (wait is WaitForSeconds w)
				c.resumeAt = Time.time + w.seconds;
			else if (wait is IEnumerator nested && !(wait is WWW))
				wait = Start(c.owner, nested, null);
			if (wait is Coroutine child)
				child.parent = c;
			c.wait = wait;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal bool done;
		internal int frame;
		internal float resumeAt;
		internal Coroutine parent;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Frame time, advanced by Host.Step.
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;
		public static float timeScale { get; set; } = 1f;
		// Simulated: the sum of the frames' dt.
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			time = realtimeSinceStartup = 0;
			deltaTime = unscaledDeltaTime = 1f / 30f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	// Keys and mouse button 0 are set by the host; a press or release shows in the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();
		static bool mouseHeld, mouseDown, mouseUp, nextMouseDown, nextMouseUp;

		public static Vector3 mousePosition { get; private set; }

		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown ? held.Add(key) : held.Remove(key))
				(isDown ? nextDown : nextUp).Add(key);
		}

		public static void SetMouse(Vector3 position, bool isDown)
		{
			mousePosition = position;
			if (isDown == mouseHeld)
				return;
			mouseHeld = isDown;
			if (isDown)
				nextMouseDown = true;
			else
				nextMouseUp = true;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		internal static void NextFrame()
		{
			down = nextDown;
			up = nextUp;
			nextDown = new HashSet<KeyCode>();
			nextUp = new HashSet<KeyCode>();
			mouseDown = nextMouseDown;
			mouseUp = nextMouseUp;
			nextMouseDown = nextMouseUp = false;
		}

		internal static void Reset()
		{
			held.Clear();
			NextFrame();
			NextFrame();
			mouseHeld = false;
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// These members count up from zero in this order, so their numbers differ from Unity's
	/// KeyCode: there Backspace is 8 and Space is 32, here they are 1 and 5. A key code cast to or
	/// from int does not match Unity's.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}
}
