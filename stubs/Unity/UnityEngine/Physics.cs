// Stand-in for Unity's 3D colliders and ray queries: box colliders answer rays along their world bounds.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal virtual bool Hit(Ray ray, float maxDistance, out float distance) { distance = 0; return false; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, maxDistance, out var d)) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.origin + ray.direction * d };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>
		/// The test uses the axis-aligned world box around the eight transformed corners, so a
		/// rotated box answers with its larger bounds. An origin inside the box hits at distance 0,
		/// while Unity tests the oriented box and misses colliders that contain the origin.
		/// </summary>
		internal override bool Hit(Ray ray, float maxDistance, out float distance)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				var p = transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				min = Vector3.Min(min, p); max = Vector3.Max(max, p);
			}
			float near = 0, far = maxDistance;
			for (int a = 0; a < 3; a++)
			{
				float o = ray.origin[a], d = ray.direction[a];
				if (Mathf.Abs(d) < 1e-9f) { if (o < min[a] || o > max[a]) { distance = 0; return false; } continue; }
				float t1 = (min[a] - o) / d, t2 = (max[a] - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2)); far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, float distance, int layerMask)
		{
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var hit, distance)) return true;
			return false;
		}
	}
}
