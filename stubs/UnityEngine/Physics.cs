// Stand-in for the Unity engine: ray casts against box colliders (world axis-aligned boxes) and Camera as a plain
// pinhole looking down +z from its position; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public Bounds bounds
		{
			get
			{
				var s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, center),
					new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public static class Physics
	{
		// Enabled box colliders on active objects that the ray enters within maxDistance (not those it starts
		// inside, as in Unity), nearest first.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit>();
			foreach (var box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled)
					continue;
				Bounds b = box.bounds;
				Vector3 min = b.min, max = b.max;
				double near = double.NegativeInfinity, far = double.PositiveInfinity;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					double o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
					double d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
					double lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
					double hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
					if (Math.Abs(d) < 1e-12)
					{
						miss = o < lo || o > hi;
						continue;
					}
					double t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || near > far || near < 0 || near > maxDistance)
					continue;
				hits.Add(new RaycastHit { collider = box, point = origin + dir * (float)near, distance = (float)near });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float fieldOfView { get; set; } = 60f;
		public RenderTexture targetTexture { get; set; }

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var c in FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		// World half-height per unit of depth and the screen's aspect.
		double Slope { get { return Math.Tan(fieldOfView * Math.PI / 360.0); } }
		static double Aspect { get { return (double)Screen.width / Screen.height; } }

		// Screen pixels (z: depth from the camera) to world.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			double h = p.z * Slope;
			return new Vector3((float)(c.x + (2.0 * p.x / Screen.width - 1) * h * Aspect),
				(float)(c.y + (2.0 * p.y / Screen.height - 1) * h), c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			double z = p.z - c.z, h = z * Slope;
			return new Vector3((float)(((p.x - c.x) / (h * Aspect) + 1) * Screen.width / 2),
				(float)(((p.y - c.y) / h + 1) * Screen.height / 2), (float)z);
		}
	}
}
