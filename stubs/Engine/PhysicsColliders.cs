// Stand-in for the Unity engine (UnityEngine): colliders - Collider, BoxCollider, CapsuleCollider and
// MeshCollider (the box around its mesh). Each works out its shape in the world from its transform's
// position, rotation and lossy scale; Physics raycasts against them and resolves contacts with them.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A shape that raycasts hit and rigidbodies touch. A disabled collider, or one on an inactive object,
	/// takes no part; a trigger is hit by raycasts but bodies pass through it.
	/// </summary>
	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;

		public Collider()
		{
			Physics.CollidersChanged();
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary> The world box around the collider. </summary>
		public Bounds bounds
		{
			get
			{
				PhysicsShape shape = new PhysicsShape();
				BuildShape(shape);
				return new Bounds((shape.min + shape.max) * 0.5f, shape.max - shape.min);
			}
		}

		/// <summary> The rigidbody on this object or the nearest parent that has one, or null. </summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		/// <summary> Whether the collider takes part now: enabled and on an object active in the hierarchy. </summary>
		internal bool IsLive()
		{
			return m_Enabled && gameObject.activeInHierarchy;
		}

		/// <summary> Sets shape to this collider's shape in the world, as its transform stands now. </summary>
		internal virtual void BuildShape(PhysicsShape shape)
		{
			shape.SetBox(transform, Vector3.zero, Vector3.one);
		}
	}

	/// <summary> A box: center and size in the object's own space. </summary>
	public class BoxCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		Vector3 m_Size = Vector3.one;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override void BuildShape(PhysicsShape shape)
		{
			shape.SetBox(transform, m_Center, m_Size);
		}
	}

	/// <summary>
	/// A capsule: a segment with round ends, lying along the object's X (direction 0), Y (1) or Z (2) axis;
	/// height is end to end, caps included.
	/// </summary>
	public class CapsuleCollider : Collider
	{
		Vector3 m_Center = Vector3.zero;
		float m_Radius = 0.5f;
		float m_Height = 2f;
		int m_Direction = 1;

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		public float height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}

		public int direction
		{
			get { return m_Direction; }
			set { m_Direction = value; }
		}

		internal override void BuildShape(PhysicsShape shape)
		{
			shape.SetCapsule(transform, m_Center, m_Radius, m_Height, m_Direction);
		}
	}

	/// <summary>
	/// A mesh's collider, kept plain: the box of the mesh's bounds in the object's own space (a unit box
	/// without a mesh), turned and scaled with the object.
	/// </summary>
	public class MeshCollider : Collider
	{
		Mesh m_SharedMesh;
		bool m_Convex;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; }
		}

		public bool convex
		{
			get { return m_Convex; }
			set { m_Convex = value; }
		}

		internal override void BuildShape(PhysicsShape shape)
		{
			if (m_SharedMesh != null)
			{
				Bounds local = m_SharedMesh.bounds;
				shape.SetBox(transform, local.center, local.size);
			}
			else
			{
				shape.SetBox(transform, Vector3.zero, Vector3.one);
			}
		}
	}
}
