// Stand-in for the Unity engine (UnityEngine): the small physics types - LayerMask, Ray, RaycastHit,
// ContactPoint, Collision, ForceMode and RigidbodyConstraints.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A set of layers, one bit a layer (layer 4 is 1 &lt;&lt; 4 = 16).
	/// </summary>
	public struct LayerMask
	{
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}
	}

	/// <summary> A half-line: an origin and a unit direction. </summary>
	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public override string ToString()
		{
			return "Origin: " + m_Origin + ", Dir: " + m_Direction;
		}
	}

	/// <summary> What a raycast hit: the point, the surface normal there, the distance and the collider. </summary>
	public struct RaycastHit
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;
		Collider m_Collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
			m_Collider = collider;
		}

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public Collider collider
		{
			get { return m_Collider; }
		}

		/// <summary> The rigidbody of the hit collider, or null. </summary>
		public Rigidbody rigidbody
		{
			get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
		}

		/// <summary> The transform of the hit rigidbody, or of the collider when it has none. </summary>
		public Transform transform
		{
			get
			{
				if (m_Collider == null)
				{
					return null;
				}
				Rigidbody body = m_Collider.attachedRigidbody;
				return body != null ? body.transform : m_Collider.transform;
			}
		}
	}

	/// <summary> One point where two colliders touch; normal points from the other collider towards this one. </summary>
	public struct ContactPoint
	{
		Vector3 m_Point;
		Vector3 m_Normal;
		Collider m_ThisCollider;
		Collider m_OtherCollider;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
			m_OtherCollider = otherCollider;
		}

		public Vector3 point
		{
			get { return m_Point; }
		}

		public Vector3 normal
		{
			get { return m_Normal; }
		}

		public Collider thisCollider
		{
			get { return m_ThisCollider; }
		}

		public Collider otherCollider
		{
			get { return m_OtherCollider; }
		}
	}

	/// <summary>
	/// What OnCollisionEnter gets: the other side (its collider, rigidbody, transform and game object), the
	/// velocity of the other side relative to this one at the impact, and the contact points.
	/// </summary>
	public class Collision
	{
		readonly Collider m_Collider;
		readonly Rigidbody m_Rigidbody;
		readonly Vector3 m_RelativeVelocity;
		readonly ContactPoint[] m_Contacts;

		internal Collision(Collider collider, Rigidbody rigidbody, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			m_Collider = collider;
			m_Rigidbody = rigidbody;
			m_RelativeVelocity = relativeVelocity;
			m_Contacts = contacts ?? new ContactPoint[0];
		}

		public Vector3 relativeVelocity
		{
			get { return m_RelativeVelocity; }
		}

		/// <summary> The collider that was hit. </summary>
		public Collider collider
		{
			get { return m_Collider; }
		}

		/// <summary> The rigidbody that was hit, or null when the collider has none. </summary>
		public Rigidbody rigidbody
		{
			get { return m_Rigidbody; }
		}

		/// <summary> The rigidbody's transform, or the collider's when it has no rigidbody. </summary>
		public Transform transform
		{
			get
			{
				if (m_Rigidbody != null)
				{
					return m_Rigidbody.transform;
				}
				return m_Collider != null ? m_Collider.transform : null;
			}
		}

		/// <summary> The rigidbody's game object, or the collider's when it has no rigidbody. </summary>
		public GameObject gameObject
		{
			get
			{
				if (m_Rigidbody != null)
				{
					return m_Rigidbody.gameObject;
				}
				return m_Collider != null ? m_Collider.gameObject : null;
			}
		}

		/// <summary> A copy of the contact points. </summary>
		public ContactPoint[] contacts
		{
			get { return (ContactPoint[])m_Contacts.Clone(); }
		}
	}

	/// <summary> How AddForce and AddTorque read their vector. </summary>
	public enum ForceMode
	{
		/// <summary> A force, over the step: velocity changes by F / mass * dt. </summary>
		Force = 0,
		/// <summary> A push, at once: velocity changes by F / mass. </summary>
		Impulse = 1,
		/// <summary> Velocity changes by the vector, whatever the mass. </summary>
		VelocityChange = 2,
		/// <summary> An acceleration over the step: velocity changes by a * dt, whatever the mass. </summary>
		Acceleration = 5
	}

	/// <summary> Which axes a rigidbody may not move along (world) or turn about (its own axes). </summary>
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}
}
