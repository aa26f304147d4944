// Stand-in for the Unity engine (UnityEngine): Rigidbody, a body that Physics.Simulate moves by its velocity,
// gravity, forces, torques and drag, within its constraints, pushes out of the colliders it runs into and
// settles flat on a floor it lies on.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A body moved by the physics step. Its position and rotation are its transform's. Forces and torques
	/// added between steps are applied at the next step, as in the engine. Mass, centre of mass and inertia
	/// come from its colliders (uniform density), unless centerOfMass is set.
	/// </summary>
	public class Rigidbody : Component
	{
		// The engine's default threshold: below this kinetic energy per unit mass a body is at rest.
		internal const float SleepThreshold = 0.005f;
		// Steps at rest before the body counts as asleep (0.4 s at the default step).
		internal const int StepsToSleep = 20;

		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		float m_Mass = 1f;
		float m_Drag;
		float m_AngularDrag = 0.05f;
		float m_MaxAngularVelocity = 7f;
		bool m_UseGravity = true;
		bool m_IsKinematic;
		RigidbodyConstraints m_Constraints = RigidbodyConstraints.None;
		Vector3 m_CenterOfMass;
		bool m_CenterOfMassSet;

		// Pending until the next step.
		Vector3 m_Force;
		Vector3 m_Acceleration;
		Vector3 m_Impulse;
		Vector3 m_VelocityChange;
		Vector3 m_Torque;
		Vector3 m_AngularAcceleration;
		Vector3 m_AngularImpulse;
		Vector3 m_AngularVelocityChange;

		int m_StepsAtRest;

		public Rigidbody()
		{
			Physics.CollidersChanged();
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set
			{
				m_Velocity = value;
				WakeUp();
			}
		}

		/// <summary> In world space, radians per second. </summary>
		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set
			{
				m_AngularVelocity = value;
				WakeUp();
			}
		}

		/// <summary> The transform's position; setting it moves the body there at once. </summary>
		public Vector3 position
		{
			get { return transform.position; }
			set
			{
				transform.position = value;
				WakeUp();
			}
		}

		/// <summary> The transform's rotation; setting it turns the body at once. </summary>
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set
			{
				transform.rotation = value;
				WakeUp();
			}
		}

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Mathf.Max(value, 1E-07f); }
		}

		public float drag
		{
			get { return m_Drag; }
			set { m_Drag = Mathf.Max(value, 0f); }
		}

		public float angularDrag
		{
			get { return m_AngularDrag; }
			set { m_AngularDrag = Mathf.Max(value, 0f); }
		}

		public float maxAngularVelocity
		{
			get { return m_MaxAngularVelocity; }
			set { m_MaxAngularVelocity = Mathf.Max(value, 0f); }
		}

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}

		/// <summary> A kinematic body is not moved by the step; others still run into it. </summary>
		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { m_IsKinematic = value; }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_Constraints; }
			set { m_Constraints = value; }
		}

		/// <summary> In the body's own space (relative to its position, turned with it, not scaled). </summary>
		public Vector3 centerOfMass
		{
			get
			{
				if (m_CenterOfMassSet)
				{
					return m_CenterOfMass;
				}
				return Physics.ComputeCenterOfMass(this);
			}
			set
			{
				m_CenterOfMass = value;
				m_CenterOfMassSet = true;
			}
		}

		/// <summary> The centre of mass follows the colliders again. </summary>
		public void ResetCenterOfMass()
		{
			m_CenterOfMassSet = false;
		}

		/// <summary> The inertia follows the colliders again (it always does here: it is never set by hand). </summary>
		public void ResetInertiaTensor()
		{
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: m_Force += force; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_Impulse += force; break;
				case ForceMode.VelocityChange: m_VelocityChange += force; break;
			}
			WakeUp();
		}

		/// <summary> A torque in world space; it turns the body through its inertia (Force, Impulse). </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force: m_Torque += torque; break;
				case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
				case ForceMode.Impulse: m_AngularImpulse += torque; break;
				case ForceMode.VelocityChange: m_AngularVelocityChange += torque; break;
			}
			WakeUp();
		}

		/// <summary> Moves the body to the position (a dynamic body is put there at once). </summary>
		public void MovePosition(Vector3 position)
		{
			this.position = position;
		}

		/// <summary> True once the body has stayed at rest (nearly no motion) for a while. </summary>
		public bool IsSleeping()
		{
			return m_StepsAtRest >= StepsToSleep;
		}

		internal void WakeUp()
		{
			m_StepsAtRest = 0;
		}

		/// <summary>
		/// The step's motion before contacts: gravity, the pending forces and torques, drag, the speed limit,
		/// the constraints; then the new position and rotation (turning about the centre of mass). inertia is
		/// the diagonal of the inertia tensor in the body's axes, com the centre of mass in its space.
		/// </summary>
		internal void Integrate(float dt, Vector3 gravity, Vector3 inertia, Vector3 com)
		{
			Transform t = transform;
			Quaternion rot = t.rotation;
			Quaternion inv = Quaternion.Inverse(rot);

			// Linear.
			Vector3 v = m_Velocity;
			if (m_UseGravity)
			{
				v += gravity * dt;
			}
			v += m_Force * (dt / m_Mass) + m_Acceleration * dt + m_Impulse / m_Mass + m_VelocityChange;
			v *= 1f / (1f + m_Drag * dt);
			v = FreezeLinear(v);

			// Angular: torques through the inverse inertia in the body's axes.
			Vector3 w = m_AngularVelocity;
			Vector3 torque = inv * (m_Torque * dt + m_AngularImpulse);
			Vector3 change = new Vector3(
				inertia.x > 0f ? torque.x / inertia.x : 0f,
				inertia.y > 0f ? torque.y / inertia.y : 0f,
				inertia.z > 0f ? torque.z / inertia.z : 0f);
			w += rot * change + m_AngularAcceleration * dt + m_AngularVelocityChange;
			w *= 1f / (1f + m_AngularDrag * dt);
			float speed = w.magnitude;
			if (speed > m_MaxAngularVelocity && speed > 0f)
			{
				w *= m_MaxAngularVelocity / speed;
			}
			w = FreezeAngular(w, rot, inv);

			m_Velocity = v;
			m_AngularVelocity = w;
			ClearPending();

			// Move.
			Vector3 pos = t.position;
			Vector3 newPos = pos + v * dt;
			float angle = w.magnitude * dt;
			if (angle > 1E-09f)
			{
				Quaternion turn = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w);
				Vector3 pivot = pos + rot * com;
				newPos += (turn * (pos - pivot)) - (pos - pivot);
				newPos = FreezePosition(newPos, pos);
				t.rotation = Physics.NormalizeRotation(turn * rot);
			}
			if (newPos.x != pos.x || newPos.y != pos.y || newPos.z != pos.z)
			{
				t.position = newPos;
			}
		}

		/// <summary> The velocity after contacts, and the rest counter. </summary>
		internal void SetStepResult(Vector3 velocity, Vector3 inertia)
		{
			m_Velocity = FreezeLinear(velocity);
			Vector3 localW = Quaternion.Inverse(transform.rotation) * m_AngularVelocity;
			float energy = 0.5f * m_Velocity.sqrMagnitude + 0.5f * (inertia.x * localW.x * localW.x + inertia.y * localW.y * localW.y + inertia.z * localW.z * localW.z) / m_Mass;
			if (energy < SleepThreshold)
			{
				m_StepsAtRest++;
			}
			else
			{
				m_StepsAtRest = 0;
			}
		}

		/// <summary>
		/// A plain stand-in for the turning that contact forces and gravity give a body lying on a floor: its
		/// tilting (turning about axes across the floor's normal) becomes the turn (axis times angle, world)
		/// that lays its shape on the floor, at SettleRate of it a second, so it settles without
		/// overshooting. Spin about the normal is kept; the constraints and the speed limit hold.
		/// </summary>
		internal void Settle(Vector3 turn, Vector3 normal)
		{
			Vector3 w = m_AngularVelocity;
			w = normal * Vector3.Dot(w, normal) + turn * SettleRate;
			float speed = w.magnitude;
			if (speed > m_MaxAngularVelocity && speed > 0f)
			{
				w *= m_MaxAngularVelocity / speed;
			}
			Quaternion rot = transform.rotation;
			m_AngularVelocity = FreezeAngular(w, rot, Quaternion.Inverse(rot));
		}

		// How fast a body lying on a floor settles: this share of its tilt a second.
		internal const float SettleRate = 10f;

		internal Vector3 CurrentVelocity
		{
			get { return m_Velocity; }
		}

		internal bool CenterOfMassSet
		{
			get { return m_CenterOfMassSet; }
		}

		internal Vector3 ExplicitCenterOfMass
		{
			get { return m_CenterOfMass; }
		}

		void ClearPending()
		{
			m_Force = Vector3.zero;
			m_Acceleration = Vector3.zero;
			m_Impulse = Vector3.zero;
			m_VelocityChange = Vector3.zero;
			m_Torque = Vector3.zero;
			m_AngularAcceleration = Vector3.zero;
			m_AngularImpulse = Vector3.zero;
			m_AngularVelocityChange = Vector3.zero;
		}

		/// <summary> Zeroes the frozen world axes of a velocity or a push. </summary>
		internal Vector3 FreezeLinear(Vector3 v)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}

		Vector3 FreezePosition(Vector3 newPos, Vector3 oldPos)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) newPos.x = oldPos.x;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) newPos.y = oldPos.y;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) newPos.z = oldPos.z;
			return newPos;
		}

		/// <summary> Zeroes the turning about the frozen axes of the body (its own X, Y, Z). </summary>
		Vector3 FreezeAngular(Vector3 w, Quaternion rot, Quaternion inv)
		{
			if ((m_Constraints & RigidbodyConstraints.FreezeRotation) == 0)
			{
				return w;
			}
			Vector3 local = inv * w;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0) local.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0) local.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0) local.z = 0f;
			return rot * local;
		}
	}
}
