// Stand-in for the Unity engine: Object (Unity's null rules, Instantiate, Destroy, Find), GameObject, Component,
// Behaviour and MonoBehaviour. The life cycle itself (Awake, OnEnable, frames) is run by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return this == (other as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent); }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj != null && !Host.toDestroy.Contains(obj))
				Host.toDestroy.Add(obj);
		}

		// Live objects on active GameObjects, in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (var go in Host.objects)
			{
				if (!go.activeInHierarchy)
					continue;
				if (go is T g)
					found.Add(g);
				foreach (var c in go.components)
					if (c is T t)
						found.Add(t);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform tr;
		[NonSerialized] internal List<Component> components = new List<Component>();
		internal bool active = true;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Transform()) { }

		internal GameObject(string name, Transform t)
		{
			this.name = name;
			Host.objects.Add(this);
			t.go = this;
			tr = t;
			components.Add(t);
		}

		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			bool was = activeInHierarchy;
			active = value;
			Host.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(tr))
					ReplaceTransform((Transform)Activator.CreateInstance(type, true));
				return tr;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				Host.behaviours.Add(mb);
				if (!Host.building && activeInHierarchy)
					Host.Wake(mb);
			}
			return c;
		}

		// Swaps the Transform for a RectTransform (or back), keeping place, values and children.
		void ReplaceTransform(Transform t)
		{
			var old = tr;
			t.go = this;
			t.localPositionV = old.localPositionV;
			t.localRotationV = old.localRotationV;
			t.localScaleV = old.localScaleV;
			t.parentT = old.parentT;
			if (t.parentT != null)
				t.parentT.children[t.parentT.children.IndexOf(old)] = t;
			t.children = old.children;
			foreach (var child in t.children)
				child.parentT = t;
			components[0] = t;
			tr = t;
			old.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		// This object and its descendants, depth first; inactive ones only when asked.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (var c in go.components)
				if (c is T t)
					found.Add(t);
			foreach (var child in go.tr.children)
				Collect(child.go, includeInactive, found);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && go.activeInHierarchy)
				{
					if (value)
						Host.Enable(mb);
					else
						Host.Disable(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnableCalled;

		// Runs the routine to its first yield now; Unity refuses it on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Host.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// Unlike the IEnumerator overload, this one starts the routine without checking that
			// the game object is active; Unity refuses both overloads on an inactive object.
			var m = Host.Method(GetType(), methodName, 0);
			return m == null ? null : Host.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { Host.StopWhere(c => c.owner == this && c.routine == routine); }
		public void StopCoroutine(string methodName) { Host.StopWhere(c => c.owner == this && c.method == methodName); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate, frame = Time.frameCount });
		}

		public void CancelInvoke() { Host.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}

#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] pick the fields to copy, as in Unity.
	// Copies a GameObject hierarchy for Instantiate: fields are copied the way Unity serializes them, and references
	// into the copied hierarchy point at the copies.
	static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent)
		{
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				// Only a memberwise copy, so reference fields are shared: an instantiated
				// Texture2D shares its pixel array with the original, and SetPixels on one changes
				// both, whereas Unity's Instantiate gives a texture with its own pixels.
				var asset = (Object)Shallow(original);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var map = new Dictionary<Object, Object>();
			var root = Copy(src, map);
			foreach (var pair in map)
				if (pair.Key is Component)
					CopyFields(pair.Key, pair.Value, map);
			root.name = src.name + "(Clone)";
			if (parent != null)
				root.tr.SetParentRaw(parent);
			else
			{
				root.tr.localPositionV = src.tr.position;
				root.tr.localRotationV = src.tr.rotation;
			}
			if (root.activeInHierarchy)
				Host.Activated(root);
			return map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, (Transform)Activator.CreateInstance(src.tr.GetType(), true));
			go.active = src.active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.tr] = go.tr;
			foreach (var c in src.components)
			{
				if (c is Transform)
					continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = go;
				go.components.Add(n);
				if (n is MonoBehaviour mb)
					Host.behaviours.Add(mb);
				map[c] = n;
			}
			foreach (var child in src.tr.children)
			{
				var copy = Copy(child.go, map);
				copy.tr.parentT = go.tr;
				go.tr.children.Add(copy.tr);
			}
			return go;
		}

		static object Shallow(object o)
		{
			return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
		}

		// Engine types keep all their state; project types keep what Unity would serialize.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized)
						continue;
					if (t.Assembly != engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)))
						continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
		}

		static bool Framework(Type t) { return t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System"); }

		static bool Serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && t.IsSerializable && !Framework(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out var copy) ? copy : o;
			if (v is Array a)
			{
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++)
					n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			var t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v)
					n.Add(CopyValue(e, map));
				return n;
			}
			if (Framework(t) || !(t.Assembly == engine || t.IsSerializable))
				return v;
			// The copy keeps the value's runtime type, and a null value was already returned as
			// null above; Unity's serializer copies plain classes by the field's declared type, so
			// a derived instance comes back as the base type, and a null field of a serializable
			// class comes back as a new empty instance.
			var clone = Shallow(v);
			CopyFields(v, clone, map);
			return clone;
		}
	}
}
