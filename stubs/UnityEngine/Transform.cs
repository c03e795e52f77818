// Part of the stand-in for the Unity engine: the transform hierarchy with local and world poses.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		// The world pose, kept until this transform or a parent changes: the images of the local axes (with scale),
		// their inverse, the position, rotation and scale.
		bool m_Dirty = true;
		Vector3 m_AxisX, m_AxisY, m_AxisZ, m_InvX, m_InvY, m_InvZ, m_Position, m_Lossy;
		Quaternion m_Rotation;

		internal void MarkDirty()
		{
			if (m_Dirty) return;
			m_Dirty = true;
			foreach (Transform child in m_Children) child.MarkDirty();
		}

		void Refresh()
		{
			if (!m_Dirty) return;
			Vector3 ax = m_LocalRotation * new Vector3(m_LocalScale.x, 0f, 0f);
			Vector3 ay = m_LocalRotation * new Vector3(0f, m_LocalScale.y, 0f);
			Vector3 az = m_LocalRotation * new Vector3(0f, 0f, m_LocalScale.z);
			if (m_Parent == null)
			{
				m_Position = m_LocalPosition;
				m_Rotation = m_LocalRotation;
				m_Lossy = m_LocalScale;
			}
			else
			{
				m_Parent.Refresh();
				m_Position = m_Parent.TransformPoint(m_LocalPosition);
				m_Rotation = m_Parent.m_Rotation * m_LocalRotation;
				m_Lossy = Vector3.Scale(m_Parent.m_Lossy, m_LocalScale);
				ax = m_Parent.Linear(ax);
				ay = m_Parent.Linear(ay);
				az = m_Parent.Linear(az);
			}
			m_AxisX = ax;
			m_AxisY = ay;
			m_AxisZ = az;
			float det = Vector3.Dot(ax, Vector3.Cross(ay, az));
			float inv = det != 0f ? 1f / det : 0f;
			m_InvX = Vector3.Cross(ay, az) * inv;
			m_InvY = Vector3.Cross(az, ax) * inv;
			m_InvZ = Vector3.Cross(ax, ay) * inv;
			m_Dirty = false;
		}

		Vector3 Linear(Vector3 v) { return m_AxisX * v.x + m_AxisY * v.y + m_AxisZ * v.z; }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; MarkDirty(); } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value.Normalized(); MarkDirty(); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; MarkDirty(); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get
			{
				Refresh();
				return m_Position;
			}
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get
			{
				Refresh();
				return m_Rotation;
			}
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get
			{
				Refresh();
				return m_Lossy;
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Refresh();
				Matrix4x4 m = new Matrix4x4();
				for (int i = 0; i < 3; i++)
				{
					m[i, 0] = m_AxisX[i];
					m[i, 1] = m_AxisY[i];
					m[i, 2] = m_AxisZ[i];
					m[i, 3] = m_Position[i];
				}
				m[3, 3] = 1f;
				return m;
			}
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>
		/// Enumerates a copy of the child list made when the loop starts, so reparenting or
		/// destroying children inside a foreach skips none of them; Unity's own enumerator reads
		/// the live children by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Setting the parent of a transform to one of its children is not allowed.");
					return;
				}
			}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Engine.ChangeHierarchy(m_GameObject, () =>
			{
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = p;
				if (p != null) p.m_Children.Add(this);
			});
			MarkDirty();
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			localScale = new Vector3(ps.x != 0f ? scale.x / ps.x : scale.x, ps.y != 0f ? scale.y / ps.y : scale.y, ps.z != 0f ? scale.z / ps.z : scale.z);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in t.m_Children)
				{
					if (child.m_GameObject.m_Name == part)
					{
						found = child;
						break;
					}
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		// True when the transform's own name and its parents' names end with the path "a/b/c".
		internal static bool MatchesPath(Transform t, string path)
		{
			string[] parts = path.Trim('/').Split('/');
			for (int i = parts.Length - 1; i >= 0; i--, t = t.m_Parent)
			{
				if (t == null || t.m_GameObject.m_Name != parts[i]) return false;
			}
			return !path.StartsWith("/") || t == null;
		}

		// This transform and every descendant, parents first.
		internal IEnumerable<Transform> Hierarchy()
		{
			yield return this;
			foreach (Transform child in m_Children.ToArray())
			{
				foreach (Transform t in child.Hierarchy()) yield return t;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Refresh();
			return m_Position + Linear(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Refresh();
			Vector3 d = p - m_Position;
			return new Vector3(Vector3.Dot(m_InvX, d), Vector3.Dot(m_InvY, d), Vector3.Dot(m_InvZ, d));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1E-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
