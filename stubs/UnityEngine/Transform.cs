// Stand-in for the Unity engine: Transform, the parent/child hierarchy; world values compose the parents' TRS.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 localPositionV;
		internal Quaternion localRotationV = Quaternion.identity;
		internal Vector3 localScaleV = Vector3.one;
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPositionV; } set { localPositionV = value; } }
		public Quaternion localRotation { get { return localRotationV; } set { localRotationV = value; } }
		public Vector3 localScale { get { return localScaleV; } set { localScaleV = value; } }
		public Vector3 localEulerAngles { get { return localRotationV.eulerAngles; } set { localRotationV = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT == null ? localPositionV : parentT.TransformPoint(localPositionV); }
			set { localPositionV = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRotationV : parentT.rotation * localRotationV; }
			set { localRotationV = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT == null ? localScaleV : Vector3.Scale(parentT.lossyScale, localScaleV); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPositionV + localRotationV * Vector3.Scale(localScaleV, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = (parentT == null ? p : parentT.InverseTransformPoint(p)) - localPositionV;
			v = Quaternion.Inverse(localRotationV) * v;
			return new Vector3(v.x / localScaleV.x, v.y / localScaleV.y, v.z / localScaleV.z);
		}

		public void Rotate(Vector3 eulers) { localRotationV = localRotationV * Quaternion.Euler(eulers); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		// A child by name, or by a path of names joined with '/'.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool was = go.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScaleV = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			Host.ActiveChanged(go, was);
		}

		internal void SetParentRaw(Transform p)
		{
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
		}

		List<Transform> siblings { get { return parentT != null ? parentT.children : null; } }


		public void SetSiblingIndex(int index)
		{
			var list = siblings;
			// A transform with no parent is left as it is in this stub, unlike Unity, which also
			// moves root objects to the given place among the scene's roots.
			if (list == null)
				return;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
	}
}
