// Stand-in for the Unity engine (UnityEngine): Transform, position/rotation/scale local to the parent, with world
// values worked out through the parents; the children in order, Find by path and iteration over the children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds each object's position, rotation and scale relative to its parent and links parents
	/// and children both ways. World values are worked out again on every read by walking up the
	/// parent chain. SetParent refuses a parent inside the object's own subtree, can keep the world
	/// pose, and reports the change to Engine.OnParentChanged with the old active state. TakeOver
	/// hands a Transform's slot under its parent, its values and its children to a replacement.
	/// Find follows a slash-separated path of child names, where ".." steps up to the parent. The
	/// child enumerator reads by index at each step, so removing a child during the walk shifts the
	/// rest.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		protected internal Transform()
		{
		}

		/// <summary> Takes over an old Transform's place: its values, parent (same sibling slot) and children. </summary>
		internal void TakeOver(Transform old)
		{
			m_LocalPosition = old.m_LocalPosition;
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			m_Parent = old.m_Parent;
			if (m_Parent != null)
			{
				int index = m_Parent.m_Children.IndexOf(old);
				if (index >= 0)
					m_Parent.m_Children[index] = this;
				else
					m_Parent.m_Children.Add(this);
			}
			m_Children = old.m_Children;
			foreach (Transform child in m_Children)
				child.m_Parent = this;
			old.m_Children = new List<Transform>();
			old.m_Parent = null;
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			CheckAlive();
			if (ReferenceEquals(parent, m_Parent))
				return;
			if (parent != null && (ReferenceEquals(parent, this) || parent.IsChildOf(this)))
			{
				Debug.LogError("Setting the parent of a transform which resides in the hierarchy of itself is not allowed: " + name);
				return;
			}
			Vector3 worldPos = Vector3.zero;
			Quaternion worldRot = Quaternion.identity;
			Vector3 worldScale = Vector3.one;
			if (worldPositionStays)
			{
				worldPos = position;
				worldRot = rotation;
				worldScale = lossyScale;
			}
			Transform oldRoot = root;
			bool wasActive = m_GameObject.m_ActiveInHierarchy;
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(this);
			else if (oldRoot != this && oldRoot.m_GameObject.m_DontDestroy)
				m_GameObject.m_DontDestroy = true;
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
			}
			Engine.OnParentChanged(this, wasActive);
		}

		static float SafeDiv(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
				throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, parent))
					return true;
			return false;
		}

		/// <summary> A child by name, or a descendant by path "a/b/c" (inactive ones too). </summary>
		public Transform Find(string n)
		{
			if (n == null)
				throw new ArgumentNullException(nameof(n));
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				if (part == "..")
				{
					current = current.m_Parent;
					if (current == null)
						return null;
					continue;
				}
				Transform found = null;
				List<Transform> children = current.m_Children;
				for (int i = 0; i < children.Count; i++)
				{
					if (children[i].m_GameObject.m_Name == part)
					{
						found = children[i];
						break;
					}
				}
				if (found == null)
					return null;
				current = found;
			}
			return current;
		}

		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary> Walks the children by index, as Unity's does (a child destroyed at once shifts the rest). </summary>
		sealed class Enumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;

			internal Enumerator(Transform outer)
			{
				m_Outer = outer;
			}

			public object Current
			{
				get { return m_Outer.GetChild(m_Index); }
			}

			public bool MoveNext()
			{
				int count = m_Outer.childCount;
				return ++m_Index < count;
			}

			public void Reset()
			{
				m_Index = -1;
			}
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get
			{
				Vector3 p = m_LocalPosition;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					p = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p);
				return p;
			}
			set
			{
				m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
			}
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion q = m_LocalRotation;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					q = t.m_LocalRotation * q;
				return q;
			}
			set
			{
				Quaternion q = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
				m_LocalRotation = Quaternion.Normalize(q);
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				// The local scales are multiplied up the chain and rotations are ignored. Under a
				// rotated parent with uneven scale this differs from Unity, whose lossyScale comes
				// from the world matrix and can show skew. SetParent uses this value, so
				// reparenting with worldPositionStays differs from Unity in the same cases.
				Vector3 s = m_LocalScale;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
					s = Vector3.Scale(t.m_LocalScale, s);
				return s;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return Matrix4x4.TRS(position, rotation, lossyScale); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = position;
			for (Transform t = this; t != null; t = t.m_Parent)
				p = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p);
			return p;
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(SafeDiv(p.x, m_LocalScale.x), SafeDiv(p.y, m_LocalScale.y), SafeDiv(p.z, m_LocalScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 v = m_Parent == null ? vector : m_Parent.InverseTransformVector(vector);
			v = Quaternion.Inverse(m_LocalRotation) * v;
			return new Vector3(SafeDiv(v.x, m_LocalScale.x), SafeDiv(v.y, m_LocalScale.y), SafeDiv(v.z, m_LocalScale.z));
		}

		// ---- moving ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World)
				position += translation;
			else
				position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			if (relativeTo != null)
				position += relativeTo.TransformDirection(translation);
			else
				position += translation;
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = m_LocalRotation * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
				rotation = rotation * Quaternion.AngleAxis(angle, axis);
			else
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null)
				LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			if (target != null)
				LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1E-12f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}
}
