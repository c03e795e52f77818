// Part of the stand-in for the Unity engine: layers, colliders, ray and sphere queries, trigger and collision
// messages, and a rigidbody that holds a pose and a velocity (there is no simulation of forces or contacts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the game's own (src/Layers.cs); EngineHost.SetLayerName changes them.
		internal static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Player", "Character", "Environment", "HitBox", "PlayerHitBox", "Transport", "AimHelper", "Ragdoll",
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

		[SerializeField] int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : ""; }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point;

		public Vector3 point { get { return m_Point; } }
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Vector3 m_RelativeVelocity;
		internal ContactPoint[] m_Contacts;

		public Collider collider { get { return m_Collider; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
	}

	public class Rigidbody : Component
	{
		[SerializeField] Vector3 m_Velocity;
		[SerializeField] Vector3 m_AngularVelocity;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] bool m_DetectCollisions = true;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
		public bool useGravity { get; set; } = true;
		public float drag { get; set; }
		/// <summary>
		/// Drag and angular drag are only stored here and both start at 0; Unity applies them to
		/// the body's velocities and starts angular drag at 0.05.
		/// </summary>
		public float angularDrag { get; set; }
		/// <summary>
		/// Gives the transform position in this stub, whereas Unity computes the center of mass
		/// from the attached colliders unless a center of mass is set.
		/// </summary>
		public Vector3 worldCenterOfMass { get { return transform.position; } }

		/// <summary>
		/// The transform moves at once in this stub; Unity applies MovePosition and MoveRotation
		/// during the next physics simulation step.
		/// </summary>
		public void MovePosition(Vector3 p) { position = p; }
		public void MoveRotation(Quaternion r) { rotation = r; }

		// The velocity changes as the force says (a mass of 1); nothing moves the body by it.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			m_Velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
		}

		/// <summary>
		/// The position argument is ignored here, so the call only changes the velocity and never
		/// the angular velocity, unlike Unity, which also adds a torque from the position's offset
		/// to the center of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal bool Live { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }

		// The shape in world space, as a segment a-b swept by a radius (a sphere has a == b); boxes override these.
		internal virtual void Capsule(out Vector3 a, out Vector3 b, out float r) { a = b = transform.position; r = 0f; }

		internal virtual bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n)
		{
			Capsule(out Vector3 a, out Vector3 b, out float r);
			return Geometry.RayCapsule(o, d, a, b, r + inflate, out t, out n);
		}

		internal virtual Vector3 ClosestPoint(Vector3 p)
		{
			Capsule(out Vector3 a, out Vector3 b, out float r);
			Vector3 s = Geometry.ClosestOnSegment(a, b, p);
			Vector3 d = p - s;
			return d.magnitude <= r ? p : s + d.normalized * r;
		}

		// Points with radii that cover the shape, for the overlap tests of triggers and contacts.
		internal virtual IEnumerable<KeyValuePair<Vector3, float>> Samples()
		{
			Capsule(out Vector3 a, out Vector3 b, out float r);
			for (int i = 0; i <= 4; i++) yield return new KeyValuePair<Vector3, float>(Vector3.Lerp(a, b, i / 4f), r);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override void Capsule(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			a = b = transform.TransformPoint(m_Center);
			r = m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override void Capsule(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[m_Direction] = 1f;
			float along = Math.Abs(s[m_Direction]);
			r = m_Radius * MaxAbs(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
			float half = Math.Max(0f, m_Height * 0.5f * along - r);
			Vector3 c = transform.TransformPoint(m_Center), w = transform.rotation * axis;
			a = c + w * half;
			b = c - w * half;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n)
		{
			Transform tr = transform;
			Vector3 s = tr.lossyScale, v = tr.TransformPoint(m_Center) - o;
			float reach = Vector3.Scale(m_Size, s).magnitude * 0.5f + inflate, along = Vector3.Dot(v, d);
			t = 0f;
			n = Vector3.zero;
			if (along < -reach || v.sqrMagnitude - along * along > reach * reach) return false;
			Vector3 lo = tr.InverseTransformPoint(o), ld = tr.InverseTransformPoint(o + d) - lo;
			Vector3 ext = Vector3.Scale(m_Size, new Vector3(0.5f, 0.5f, 0.5f));
			for (int i = 0; i < 3; i++) ext[i] += s[i] != 0f ? inflate / Math.Abs(s[i]) : 0f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float p = lo[i] - m_Center[i];
				if (Math.Abs(ld[i]) < 1e-12f)
				{
					if (Math.Abs(p) > ext[i]) return false;
					continue;
				}
				float t1 = (-ext[i] - p) / ld[i], t2 = (ext[i] - p) / ld[i];
				float s1 = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s1 = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s1;
				}
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin < 0f) return false;
			t = tmin;
			Vector3 ln = Vector3.zero;
			ln[axis] = sign;
			n = (tr.rotation * new Vector3(s.x != 0f ? ln.x / s.x : 0f, s.y != 0f ? ln.y / s.y : 0f, s.z != 0f ? ln.z / s.z : 0f)).normalized;
			return true;
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - m_Center, ext = m_Size * 0.5f;
			for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -ext[i], ext[i]);
			return transform.TransformPoint(l + m_Center);
		}

		internal override IEnumerable<KeyValuePair<Vector3, float>> Samples()
		{
			for (int i = 0; i < 27; i++)
			{
				Vector3 l = new Vector3(i % 3 - 1, i / 3 % 3 - 1, i / 9 - 1);
				yield return new KeyValuePair<Vector3, float>(transform.TransformPoint(m_Center + Vector3.Scale(l, m_Size * 0.5f)), 0f);
			}
		}
	}

	internal static class Geometry
	{
		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			if (l < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// First entry of the ray o + t d (d of unit length) into the capsule; a ray that starts inside finds nothing.
		internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			if ((o - ClosestOnSegment(a, b, o)).sqrMagnitude < r * r) return false;
			float best = float.PositiveInfinity;
			Vector3 ba = b - a, oa = o - a;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			if (baba > 1e-12f)
			{
				float k2 = baba - bard * bard, k1 = baba * Vector3.Dot(oa, d) - baoa * bard;
				float k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
				float h = k1 * k1 - k2 * k0;
				if (h >= 0f && k2 > 1e-12f)
				{
					float tc = (-k1 - Mathf.Sqrt(h)) / k2, y = baoa + tc * bard;
					if (tc >= 0f && y > 0f && y < baba)
					{
						best = tc;
						n = (oa + d * tc - ba * (y / baba)).normalized;
					}
				}
			}
			foreach (Vector3 c in new[] { a, b })
			{
				Vector3 oc = o - c;
				float bq = Vector3.Dot(oc, d), cq = Vector3.Dot(oc, oc) - r * r, hq = bq * bq - cq;
				if (hq < 0f) continue;
				float ts = -bq - Mathf.Sqrt(hq);
				if (ts >= 0f && ts < best)
				{
					best = ts;
					n = (oc + d * ts).normalized;
				}
			}
			if (float.IsPositiveInfinity(best)) return false;
			t = best;
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = -1;

		// The project setting "Queries Hit Triggers" (on by default): whether ray and sphere queries see triggers.
		public static bool queriesHitTriggers { get; set; } = true;

		static readonly Dictionary<long, Collider[]> s_Contacts = new Dictionary<long, Collider[]>();
		static readonly HashSet<long> s_Ignored = new HashSet<long>();

		static long Pair(Collider x, Collider y)
		{
			int a = Math.Min(x.m_InstanceID, y.m_InstanceID), b = Math.Max(x.m_InstanceID, y.m_InstanceID);
			return ((long)a << 32) | (uint)b;
		}

		// Contacts and triggers between the two colliders are no longer reported (queries still see both).
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) s_Ignored.Add(Pair(collider1, collider2));
			else s_Ignored.Remove(Pair(collider1, collider2));
		}

		static IEnumerable<Collider> Colliders(int layerMask, bool triggers)
		{
			List<Component> all = Engine.s_BuiltIns;
			for (int i = 0; i < all.Count; i++)
			{
				if (all[i] is Collider col && col.Live && (triggers || !col.isTrigger) && (layerMask & (1 << col.m_GameObject.layer)) != 0) yield return col;
			}
		}

		// The hits along the ray, nearest first; with first, only the nearest.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, bool first = false)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0f) return hits;
			foreach (Collider c in Colliders(layerMask, queriesHitTriggers))
			{
				if (!c.Ray(origin, d, radius, out float t, out Vector3 n) || t > maxDistance) continue;
				RaycastHit hit = new RaycastHit();
				hit.m_Distance = t;
				hit.m_Normal = n;
				hit.m_Point = origin + d * t - n * radius;
				hit.m_Collider = c;
				if (first)
				{
					hits.Clear();
					maxDistance = t;
				}
				hits.Add(hit);
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits;
		}

		static bool First(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance, layerMask, true);
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, true).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, true).Count > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask).ToArray();
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(ray.origin, ray.direction, radius, maxDistance, layerMask, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return First(start, end - start, 0f, (end - start).magnitude, layerMask, out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders(layerMask, queriesHitTriggers))
			{
				if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) list.Add(c);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Checks only sample points of each shape against the other, unlike Unity, which tests the
		/// exact shapes. A box contributes its 27 corner, edge-middle, face-centre and centre
		/// points with radius 0. Two shapes that cross with none of these samples within reach of
		/// the other therefore count as apart here.
		/// </summary>
		static bool Overlap(Collider x, Collider y)
		{
			foreach (KeyValuePair<Vector3, float> s in y.Samples())
			{
				if ((x.ClosestPoint(s.Key) - s.Key).sqrMagnitude <= s.Value * s.Value + 1e-8f) return true;
			}
			foreach (KeyValuePair<Vector3, float> s in x.Samples())
			{
				if ((y.ClosestPoint(s.Key) - s.Key).sqrMagnitude <= s.Value * s.Value + 1e-8f) return true;
			}
			return false;
		}

		static void SendPhysics(Collider self, string message, object arg)
		{
			Engine.Send(self.m_GameObject, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.m_GameObject != self.m_GameObject) Engine.Send(rb.m_GameObject, message, arg);
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
			// The collision carries a single contact point: the point of the other collider
			// nearest this collider's transform position. Unity instead reports the contact points
			// the solver found, each with a normal and a separation.
			Vector3 p = other.ClosestPoint(self.transform.position);
			Collision c = new Collision();
			c.m_Collider = other;
			c.m_RelativeVelocity = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero);
			c.m_Contacts = new[] { new ContactPoint { m_Point = p } };
			return c;
		}

		// Each fixed step: enter, stay and exit messages for triggers, and for solid contacts of moving bodies.
		internal static void Step()
		{
			List<Collider> all = new List<Collider>(Colliders(AllLayers, true));
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			Rigidbody[] bodies = all.ConvertAll(c => c.attachedRigidbody).ToArray();
			// Only pairs with a body report; a pair of two bodies is taken from the first of them.
			for (int i = 0; i < all.Count; i++)
			{
				Rigidbody rx = bodies[i];
				if (rx is null || !rx.detectCollisions) continue;
				Collider x = all[i];
				for (int j = 0; j < all.Count; j++)
				{
					Rigidbody ry = bodies[j];
					if (ReferenceEquals(rx, ry) || !(ry is null) && (j < i || !ry.detectCollisions)) continue;
					Collider y = all[j];
					bool trigger = x.isTrigger || y.isTrigger;
					if (!trigger && rx.isKinematic && (ry is null || ry.isKinematic)) continue;
					long key = Pair(x, y);
					if (!s_Ignored.Contains(key) && Overlap(x, y)) now[key] = new[] { x, y };
				}
			}
			foreach (KeyValuePair<long, Collider[]> p in now)
			{
				Collider x = p.Value[0], y = p.Value[1];
				bool trigger = x.isTrigger || y.isTrigger;
				string stage = s_Contacts.ContainsKey(p.Key) ? "Stay" : "Enter";
				if (trigger)
				{
					SendPhysics(x, "OnTrigger" + stage, y);
					SendPhysics(y, "OnTrigger" + stage, x);
				}
				else
				{
					SendPhysics(x, "OnCollision" + stage, MakeCollision(x, y));
					SendPhysics(y, "OnCollision" + stage, MakeCollision(y, x));
				}
			}
			foreach (KeyValuePair<long, Collider[]> p in s_Contacts)
			{
				if (now.ContainsKey(p.Key)) continue;
				Collider x = p.Value[0], y = p.Value[1];
				if (!x.Live || !y.Live) continue;
				if (x.isTrigger || y.isTrigger)
				{
					SendPhysics(x, "OnTriggerExit", y);
					SendPhysics(y, "OnTriggerExit", x);
				}
				else
				{
					SendPhysics(x, "OnCollisionExit", MakeCollision(x, y));
					SendPhysics(y, "OnCollisionExit", MakeCollision(y, x));
				}
			}
			s_Contacts.Clear();
			foreach (KeyValuePair<long, Collider[]> p in now) s_Contacts[p.Key] = p.Value;
		}

		internal static void Reset()
		{
			s_Contacts.Clear();
			s_Ignored.Clear();
		}
	}
}
