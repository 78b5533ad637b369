// Stand-in for Unity's 2D physics: bodies move by their velocity each fixed step, overlapping colliders bounce and raise the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicsMaterial2D : Object
	{
		public PhysicsMaterial2D() { }
		public PhysicsMaterial2D(string name) { this.name = name; }
		public float bounciness { get; set; }
		public float friction { get; set; } = 0.4f;
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float gravityScale { get; set; } = 1f;
		public bool IsSleeping() { return velocity.sqrMagnitude < Physics2D.SleepSpeed * Physics2D.SleepSpeed; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public Vector2 centroid { get; internal set; }
		public float distance { get; internal set; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }

		// The collider's outline in world space: a circle, or a polygon.
		internal abstract bool WorldCircle(out Vector2 center, out float radius);
		internal abstract Vector2[] WorldPolygon();

		public Bounds bounds
		{
			get
			{
				var sh = new Physics2D.Shape(this);
				if (sh.empty) return new Bounds(transform.position, Vector3.zero);
				return new Bounds(new Vector3((sh.min.x + sh.max.x) / 2, (sh.min.y + sh.max.y) / 2, transform.position.z), new Vector3(sh.max.x - sh.min.x, sh.max.y - sh.min.y, 0));
			}
		}

		public bool OverlapPoint(Vector2 point) { return Physics2D.Overlaps(new Physics2D.Shape(this), point, 0f); }

		internal Vector2 World(Vector2 local) { return transform.TransformPoint(new Vector3(local.x, local.y, 0)); }
		internal float WorldScale { get { var s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public Vector2 center { get; set; }
		internal override bool WorldCircle(out Vector2 c, out float r) { c = World(center); r = radius * WorldScale; return true; }
		internal override Vector2[] WorldPolygon() { return null; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 center { get; set; }
		internal override bool WorldCircle(out Vector2 c, out float r) { c = default(Vector2); r = 0; return false; }
		internal override Vector2[] WorldPolygon()
		{
			float x = size.x / 2, y = size.y / 2;
			return new[] { World(center + new Vector2(-x, -y)), World(center + new Vector2(x, -y)), World(center + new Vector2(x, y)), World(center + new Vector2(-x, y)) };
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		Vector2[] path = new Vector2[0];
		/// <summary>
		/// Only path 0 is stored; any other index is ignored silently, whereas Unity keeps one
		/// outline per path index.
		/// </summary>
		public void SetPath(int index, Vector2[] points) { if (index == 0) path = (Vector2[])points.Clone(); }
		internal override bool WorldCircle(out Vector2 c, out float r) { c = default(Vector2); r = 0; return false; }
		internal override Vector2[] WorldPolygon() { return Array.ConvertAll(path, World); }
	}

	public static class Physics2D
	{
		internal const float SleepSpeed = 0.01f;
#pragma warning disable CA2255 // the engine's own assembly hooks its physics into the frame loop when it loads
		[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
		internal static void Hook() { EngineHost.FixedStepHook += () => Step(Time.fixedDeltaTime); }

		public static bool raycastsHitTriggers { get; set; } = true;

		// A collider's outline in world space, taken once: a circle or a polygon, with its bounding box.
		internal sealed class Shape
		{
			public readonly Collider2D c;
			public Rigidbody2D body;
			public readonly bool circle, empty;
			public readonly Vector2 center, min, max;
			public readonly float r;
			public readonly Vector2[] poly;
			public Shape(Collider2D c)
			{
				this.c = c;
				circle = c.WorldCircle(out center, out r);
				if (circle) { min = center - new Vector2(r, r); max = center + new Vector2(r, r); return; }
				poly = c.WorldPolygon();
				empty = poly.Length < 3;
				if (empty) return;
				min = max = poly[0];
				foreach (var p in poly) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
				center = (min + max) / 2;
			}
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
		{
			var found = new List<Collider2D>();
			foreach (var s in Shapes(layerMask, true)) if (Overlaps(s, point, radius)) found.Add(s.c);
			return found.ToArray();
		}

		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
		{
			var d = end - start;
			return Cast(start, 0f, d.normalized, d.magnitude, layerMask);
		}

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			return Cast(origin, radius, direction.normalized, distance, layerMask);
		}

		static List<Shape> Shapes(int layerMask, bool triggers)
		{
			var list = new List<Shape>();
			foreach (var o in EngineHost.LivePhysicsComponents())
				if (o is Collider2D c && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
					list.Add(new Shape(c));
			return list;
		}

		static RaycastHit2D[] Cast(Vector2 o, float r, Vector2 d, float length, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			foreach (var s in Shapes(layerMask, raycastsHitTriggers))
			{
				if (s.empty) continue;
				float best = float.MaxValue; Vector2 n = -d;
				if (Overlaps(s, o, r)) best = 0;
				else if (s.circle) CastCircle(o, d, s.center, s.r + r, ref best, ref n);
				else
				{
					var ps = s.poly;
					float sign = Area(ps) >= 0 ? 1 : -1;
					for (int i = 0; i < ps.Length; i++)
					{
						Vector2 a = ps[i], b = ps[(i + 1) % ps.Length], e = b - a;
						var en = new Vector2(e.y, -e.x).normalized * sign;
						if (Vector2.Dot(d, en) < 0 && SegmentHit(o, d, a + en * r, b + en * r, out var t) && t < best) { best = t; n = en; }
						if (r > 0) CastCircle(o, d, a, r, ref best, ref n);
					}
				}
				if (best > length) continue;
				var centroid = o + d * best;
				hits.Add(new RaycastHit2D { collider = s.c, centroid = centroid, normal = n, point = centroid - n * r, distance = best });
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static void CastCircle(Vector2 o, Vector2 d, Vector2 c, float r, ref float best, ref Vector2 n)
		{
			var m = o - c;
			float b = Vector2.Dot(m, d), q = Vector2.Dot(m, m) - r * r, disc = b * b - q;
			if (disc < 0) return;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0 || t >= best) return;
			best = t;
			n = (o + d * t - c).normalized;
		}

		static bool SegmentHit(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
		{
			var e = b - a;
			float den = d.x * e.y - d.y * e.x;
			t = 0;
			if (Mathf.Abs(den) < 1e-9f) return false;
			var w = a - o;
			t = (w.x * e.y - w.y * e.x) / den;
			float u = (w.x * d.y - w.y * d.x) / den;
			return t >= 0 && u >= 0 && u <= 1;
		}

		static float Area(Vector2[] ps)
		{
			float s = 0;
			for (int i = 0; i < ps.Length; i++) { var a = ps[i]; var b = ps[(i + 1) % ps.Length]; s += a.x * b.y - b.x * a.y; }
			return s / 2;
		}

		static bool Inside(Vector2[] ps, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = ps.Length - 1; i < ps.Length; j = i++)
				if ((ps[i].y > p.y) != (ps[j].y > p.y) && p.x < (ps[j].x - ps[i].x) * (p.y - ps[i].y) / (ps[j].y - ps[i].y) + ps[i].x) inside = !inside;
			return inside;
		}

		static Vector2 Closest(Vector2[] ps, Vector2 p)
		{
			Vector2 best = ps[0]; float bd = float.MaxValue;
			for (int i = 0; i < ps.Length; i++)
			{
				Vector2 a = ps[i], e = ps[(i + 1) % ps.Length] - a;
				float t = e.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, e) / e.sqrMagnitude) : 0;
				var q = a + e * t;
				float dd = (p - q).sqrMagnitude;
				if (dd < bd) { bd = dd; best = q; }
			}
			return best;
		}

		// Whether the shape overlaps a circle (radius 0: a point).
		internal static bool Overlaps(Shape s, Vector2 p, float r)
		{
			if (s.circle) return (p - s.center).magnitude <= s.r + r;
			if (s.empty) return false;
			return Inside(s.poly, p) || (r > 0 && (Closest(s.poly, p) - p).magnitude <= r);
		}

		// Contact of a against b: the normal points from b toward a; depth is how far they overlap.
		static bool Contact(Shape a, Shape b, out Vector2 point, out Vector2 normal, out float depth)
		{
			point = normal = Vector2.zero; depth = 0;
			if (a.empty || b.empty || a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y) return false;
			if (a.circle && b.circle)
			{
				var d = a.center - b.center; float m = d.magnitude;
				if (m > a.r + b.r) return false;
				normal = m > 0 ? d / m : Vector2.up; depth = a.r + b.r - m; point = b.center + normal * b.r;
				return true;
			}
			if (a.circle || b.circle)
			{
				var round = a.circle ? a : b;
				var ps = (a.circle ? b : a).poly;
				var q = Closest(ps, round.center); var d = round.center - q; float m = d.magnitude;
				bool inside = Inside(ps, round.center);
				if (!inside && m > round.r) return false;
				normal = m > 0 ? (inside ? -d / m : d / m) : Vector2.up; depth = inside ? round.r + m : round.r - m; point = q;
				if (!a.circle) normal = -normal;
				return true;
			}
			// Two polygons get depth 0 and a normal along the line between their box centres, so
			// Resolve does not push them apart and only reflects their approach. Unity separates
			// overlapping polygons along the real contact normal.
			Vector2 sum = Vector2.zero; int n = 0;
			foreach (var p in a.poly) if (Inside(b.poly, p)) { sum += p; n++; }
			foreach (var p in b.poly) if (Inside(a.poly, p)) { sum += p; n++; }
			for (int i = 0; i < a.poly.Length && n == 0; i++)
			{
				var e = a.poly[(i + 1) % a.poly.Length] - a.poly[i];
				for (int j = 0; j < b.poly.Length; j++)
					if (SegmentHit(a.poly[i], e.normalized, b.poly[j], b.poly[(j + 1) % b.poly.Length], out var t) && t <= e.magnitude) { sum = a.poly[i] + e.normalized * t; n = 1; break; }
			}
			if (n == 0) return false;
			point = sum / n;
			normal = (a.center - b.center).normalized;
			return true;
		}

		class Pair { public Collider2D a, b; public bool trigger, seen; }
		static readonly Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

		// One fixed step: move the bodies, then raise Enter/Stay/Exit for the pairs that touch.
		internal static void Step(float dt)
		{
			var bodies = new List<Rigidbody2D>();
			var colliders = new List<Collider2D>();
			foreach (var o in EngineHost.LivePhysicsComponents())
			{
				if (o is Rigidbody2D rb && rb.gameObject.activeInHierarchy) bodies.Add(rb);
				else if (o is Collider2D c && c.enabled && c.gameObject.activeInHierarchy) colliders.Add(c);
			}
			if (bodies.Count == 0 && pairs.Count == 0) return;
			// Bodies move only by velocity times dt. gravityScale, angularDrag and material
			// friction are never applied, while Unity's bodies fall under gravity scaled by
			// gravityScale and lose speed to drag and friction.
			foreach (var rb in bodies)
			{
				var v = rb.velocity;
				if (rb.isKinematic || v == Vector2.zero) continue;
				rb.transform.position = rb.transform.position + new Vector3(v.x * dt, v.y * dt, 0);
			}

			var all = colliders.ConvertAll(c => new Shape(c) { body = bodies.Count > 0 ? c.GetComponentInParent<Rigidbody2D>() : null });
			var events = new List<Action>();
			foreach (var p in pairs.Values) p.seen = false;
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Shape a = all[i], b = all[j];
					Rigidbody2D ba = a.body, bb = b.body;
					if (ba == null && bb == null || ba == bb) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					bool dynA = ba != null && !ba.isKinematic, dynB = bb != null && !bb.isKinematic;
					if (!dynA && !dynB) continue; // as in Box2D: no contact, trigger or not, without a moving (dynamic) body
					if (!Contact(a, b, out var point, out var normal, out var depth)) continue;
					if (!trigger) Resolve(ba, dynA, bb, dynB, normal, depth, Mathf.Max(a.c.sharedMaterial?.bounciness ?? 0, b.c.sharedMaterial?.bounciness ?? 0));
					long key = Key(a.c, b.c);
					string phase = "Stay";
					if (!pairs.TryGetValue(key, out var pair) || pair.trigger != trigger)
					{
						pairs[key] = pair = new Pair { a = a.c, b = b.c, trigger = trigger };
						phase = "Enter";
					}
					pair.seen = true;
					Collider2D ca = a.c, cb = b.c;
					events.Add(() => Raise(ca, cb, trigger, phase, point, normal));
				}
			foreach (var kv in new List<KeyValuePair<long, Pair>>(pairs))
			{
				if (kv.Value.seen) continue;
				pairs.Remove(kv.Key);
				var p = kv.Value;
				events.Add(() => Raise(p.a, p.b, p.trigger, "Exit", Vector2.zero, Vector2.zero));
			}
			foreach (var e in events) e();
		}

		static long Key(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		// Pushes the bodies apart and reflects their approach along the normal (b toward a).
		static void Resolve(Rigidbody2D ba, bool dynA, Rigidbody2D bb, bool dynB, Vector2 n, float depth, float bounce)
		{
			if (!dynA) { Resolve(bb, dynB, ba, dynA, -n, depth, bounce); return; }
			var va = ba.velocity; var vb = dynB ? bb.velocity : Vector2.zero;
			float approach = Vector2.Dot(va - vb, n);
			float share = dynB ? 0.5f : 1f;
			ba.transform.position = ba.transform.position + (Vector3)(n * depth * share);
			if (dynB) bb.transform.position = bb.transform.position - (Vector3)(n * depth * share);
			if (approach >= 0) return;
			float j = -(1 + bounce) * approach * share;
			ba.velocity = va + n * j;
			if (dynB) bb.velocity = vb - n * j;
		}

		static void Raise(Collider2D a, Collider2D b, bool trigger, string phase, Vector2 point, Vector2 normal)
		{
			Send(a, b, trigger, phase, point, normal);
			Send(b, a, trigger, phase, point, -normal);
		}

		static void Send(Collider2D self, Collider2D other, bool trigger, string phase, Vector2 point, Vector2 normal)
		{
			if (self == null || trigger && other == null) return;
			object arg = trigger ? (object)other : new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } };
			string method = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			var go = self.gameObject;
			go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			var body = self.GetComponentInParent<Rigidbody2D>();
			if (body != null && body.gameObject != go) body.gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
