// Stand-in for the Unity engine (UnityEngine): Physics - gravity, raycasts against the colliders, ignored
// collider pairs, and the fixed step (Simulate) that moves the rigidbodies, pushes them out of what they run
// into and sends OnCollisionEnter to both sides when two colliders start touching.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Plain physics. Colliders are boxes (BoxCollider; MeshCollider as the box of its mesh's bounds) and
	/// capsules, turned and scaled with their objects. As in the engine, where transforms are synced to the
	/// physics at the step, queries see bodies where the last step left them; colliders without a body are
	/// looked at again when a ray or a body comes near, and every few steps anyway; colliders made since the
	/// last step are gathered at the first query. Bodies slide without friction or bounce; the one turn that
	/// contacts give is a plain one: a body lying on a floor settles flat on it (see Rigidbody.Settle).
	/// </summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		// Within this distance two colliders count as touching (the engine's default contact offset).
		internal const float ContactOffset = 0.01f;
		const int SolverIterations = 4;
		// The list of colliders is gathered again when colliders or bodies were made, and this often anyway
		// (a collider may have moved to another body).
		const int StepsBetweenGathers = 50;
		// The index: slices of the world along z (the way the track runs).
		const float SliceDepth = 8f;
		const int MaxSlices = 4096;
		const int MaxSlicesPerShape = 32;
		// Colliders without a body are worked out again at least this often (in steps), and whenever a body
		// comes within StaleMargin of where they were last seen.
		const int StaticRefreshSteps = 10;
		const float StaleMargin = 2f;

		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		// Every collider of the scene (inactive ones too), each with its shape as the last step found it.
		static readonly List<PhysicsShape> s_Shapes = new List<PhysicsShape>();
		static int s_ShapeCount;
		static int s_ChangeCount = 1;
		static int s_GatheredChangeCount;
		static int s_StepsSinceGather;

		// The built shapes by slice along z; shapes that span many slices are kept apart.
		static List<PhysicsShape>[] s_Slices = new List<PhysicsShape>[0];
		static int s_SliceCount;
		static float s_SliceStart;
		static float s_SliceDepth = SliceDepth;
		static readonly List<PhysicsShape> s_WideShapes = new List<PhysicsShape>();
		static int s_QueryStamp;

		static readonly List<PhysicsBody> s_Bodies = new List<PhysicsBody>();
		static int s_BodyCount;
		static readonly Dictionary<Rigidbody, PhysicsBody> s_BodyOf = new Dictionary<Rigidbody, PhysicsBody>(ReferenceEqualityComparer.Instance);

		static readonly HashSet<ColliderPair> s_Ignored = new HashSet<ColliderPair>();
		static HashSet<ColliderPair> s_Touching = new HashSet<ColliderPair>();
		static HashSet<ColliderPair> s_TouchingNow = new HashSet<ColliderPair>();
		static readonly List<PhysicsShape> s_CandidateA = new List<PhysicsShape>();
		static readonly List<PhysicsShape> s_CandidateB = new List<PhysicsShape>();
		static readonly List<ContactEvent> s_Events = new List<ContactEvent>();
		static int s_Steps;

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		/// <summary>
		/// The nearest collider along the ray within maxDistance, among the enabled colliders on active
		/// objects in layerMask (triggers included, as by default in the engine). A collider that the ray
		/// starts inside is not hit.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			float length = direction.magnitude;
			if (!(length > 1E-09f) || float.IsNaN(maxDistance) || maxDistance < 0f)
			{
				return false;
			}
			Vector3 dir = direction / length;
			EnsureShapes();

			RayQuery query = new RayQuery();
			query.origin = origin;
			query.dir = dir;
			query.best = maxDistance;
			query.layerMask = layerMask;
			query.stamp = ++s_QueryStamp;

			// The slices the ray passes through.
			float z0 = origin.z;
			float z1 = origin.z;
			if (dir.z > 1E-09f)
			{
				z1 = float.IsInfinity(maxDistance) ? float.PositiveInfinity : origin.z + dir.z * maxDistance;
			}
			else if (dir.z < -1E-09f)
			{
				z0 = float.IsInfinity(maxDistance) ? float.NegativeInfinity : origin.z + dir.z * maxDistance;
			}
			int first = SliceOf(z0 - StaleMargin);
			int last = SliceOf(z1 + StaleMargin);
			for (int slice = first; slice <= last; slice++)
			{
				List<PhysicsShape> shapes = s_Slices[slice];
				for (int i = 0; i < shapes.Count; i++)
				{
					query.Test(shapes[i]);
				}
			}
			for (int i = 0; i < s_WideShapes.Count; i++)
			{
				query.Test(s_WideShapes[i]);
			}

			if (query.hit == null)
			{
				return false;
			}
			hitInfo = new RaycastHit(origin + dir * query.best, query.normal, query.best, query.hit.collider);
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		/// <summary> Stops (or, with ignore false, lets again) the two colliders running into each other. </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
			{
				return;
			}
			ColliderPair pair = new ColliderPair(collider1, collider2);
			if (ignore)
			{
				s_Ignored.Add(pair);
				s_Touching.Remove(pair);
			}
			else
			{
				s_Ignored.Remove(pair);
			}
		}

		/// <summary> A collider or rigidbody was made: the colliders are gathered again before their next use. </summary>
		internal static void CollidersChanged()
		{
			s_ChangeCount++;
		}

		/// <summary>
		/// One fixed step: moves every rigidbody that is not kinematic and is on an active object, pushes the
		/// bodies out of the colliders they run into and stops their motion into them, then sends
		/// OnCollisionEnter to both sides of every pair of colliders that started touching.
		/// </summary>
		internal static void Simulate(float dt)
		{
			if (dt <= 0f)
			{
				return;
			}
			s_Steps++;
			if (s_Steps % 250 == 0)
			{
				PruneIgnored();
			}

			s_StepsSinceGather++;
			if (s_GatheredChangeCount != s_ChangeCount || s_StepsSinceGather >= StepsBetweenGathers)
			{
				GatherColliders();
			}
			BuildShapes(false);
			GatherBodies();

			// Motion.
			for (int i = 0; i < s_BodyCount; i++)
			{
				PhysicsBody body = s_Bodies[i];
				if (!body.dynamic)
				{
					continue;
				}
				body.ComputeMass();
				body.rigidbody.Integrate(dt, s_Gravity, body.inertia, body.centerOfMass);
				body.RebuildShapes();
				body.velocity = body.rigidbody.CurrentVelocity;
				body.velocityBefore = body.velocity;
			}
			BuildIndex();

			// Contacts.
			s_TouchingNow.Clear();
			s_Events.Clear();
			FindCandidates();
			for (int iteration = 0; iteration < SolverIterations; iteration++)
			{
				bool moved = false;
				for (int i = 0; i < s_CandidateA.Count; i++)
				{
					moved |= Resolve(s_CandidateA[i], s_CandidateB[i]);
				}
				if (!moved)
				{
					break;
				}
			}

			// Results.
			for (int i = 0; i < s_BodyCount; i++)
			{
				PhysicsBody body = s_Bodies[i];
				if (!body.dynamic)
				{
					continue;
				}
				if (body.push.x != 0f || body.push.y != 0f || body.push.z != 0f)
				{
					Transform t = body.rigidbody.transform;
					t.position = t.position + body.push;
				}
				body.rigidbody.SetStepResult(body.velocity, body.inertia);
				if (body.settleWeight > 0f)
				{
					body.rigidbody.Settle(body.settle / body.settleWeight, body.settleNormal.normalized);
				}
			}
			s_CandidateA.Clear();
			s_CandidateB.Clear();

			HashSet<ColliderPair> previous = s_Touching;
			s_Touching = s_TouchingNow;
			s_TouchingNow = previous;

			SendEvents();
		}

		// ---- Gathering ----

		/// <summary> Queries between steps gather the colliders again once new ones were made. </summary>
		static void EnsureShapes()
		{
			if (s_GatheredChangeCount != s_ChangeCount)
			{
				GatherColliders();
				BuildShapes(true);
				for (int i = 0; i < s_ShapeCount; i++)
				{
					s_Shapes[i].body = null;
				}
				BuildIndex();
			}
		}

		/// <summary> The scene's colliders (inactive ones too, not prefabs) and the rigidbody of each. </summary>
		static void GatherColliders()
		{
			s_GatheredChangeCount = s_ChangeCount;
			s_StepsSinceGather = 0;
			Collider[] colliders = Object.FindObjectsOfType<Collider>(true);
			s_ShapeCount = 0;
			foreach (Collider collider in colliders)
			{
				if (collider == null)
				{
					continue;
				}
				if (s_ShapeCount == s_Shapes.Count)
				{
					s_Shapes.Add(new PhysicsShape());
				}
				PhysicsShape shape = s_Shapes[s_ShapeCount++];
				shape.collider = collider;
				shape.rigidbody = collider.attachedRigidbody;
				shape.body = null;
				shape.built = false;
			}
			for (int i = s_ShapeCount; i < s_Shapes.Count; i++)
			{
				s_Shapes[i].collider = null;
				s_Shapes[i].rigidbody = null;
				s_Shapes[i].body = null;
				s_Shapes[i].built = false;
			}
		}

		/// <summary>
		/// The shapes of the colliders that take part now, from their transforms. Colliders without a body
		/// seldom move: each is worked out again every few steps (and whenever a body comes near, see
		/// FindCandidates); the others every step.
		/// </summary>
		static void BuildShapes(bool all)
		{
			for (int i = 0; i < s_ShapeCount; i++)
			{
				PhysicsShape shape = s_Shapes[i];
				Collider collider = shape.collider;
				if (collider == null || !collider.IsLive())
				{
					shape.built = false;
					shape.solid = false;
					continue;
				}
				if (all || !shape.built || !ReferenceEquals(shape.rigidbody, null) || (i + s_Steps) % StaticRefreshSteps == 0)
				{
					collider.BuildShape(shape);
					shape.builtStep = s_Steps;
				}
				shape.built = true;
				shape.solid = !collider.isTrigger;
			}
		}

		static void GatherBodies()
		{
			s_BodyOf.Clear();
			s_BodyCount = 0;
			for (int i = 0; i < s_ShapeCount; i++)
			{
				PhysicsShape shape = s_Shapes[i];
				shape.body = null;
				if (shape.built && !ReferenceEquals(shape.rigidbody, null))
				{
					if (shape.rigidbody == null)
					{
						// Its rigidbody was destroyed: it is static now.
						shape.rigidbody = null;
						continue;
					}
					shape.body = BodyFor(shape.rigidbody);
					shape.body.shapes.Add(shape);
				}
			}
			// Bodies without colliders move too.
			foreach (Rigidbody rigidbody in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rigidbody != null)
				{
					BodyFor(rigidbody);
				}
			}
			for (int i = 0; i < s_BodyCount; i++)
			{
				PhysicsBody body = s_Bodies[i];
				body.dynamic = !body.rigidbody.isKinematic && body.rigidbody.gameObject.activeInHierarchy;
			}
		}

		static PhysicsBody BodyFor(Rigidbody rigidbody)
		{
			PhysicsBody body;
			if (s_BodyOf.TryGetValue(rigidbody, out body))
			{
				return body;
			}
			if (s_BodyCount == s_Bodies.Count)
			{
				s_Bodies.Add(new PhysicsBody());
			}
			body = s_Bodies[s_BodyCount];
			body.Reset(rigidbody, s_BodyCount);
			s_BodyCount++;
			s_BodyOf.Add(rigidbody, body);
			return body;
		}

		/// <summary>
		/// Sorts the built shapes into slices along z. The shapes of moving bodies are taken a little wider, so
		/// the pushes of the step cannot take them out of their slices.
		/// </summary>
		static void BuildIndex()
		{
			float lo = float.PositiveInfinity;
			float hi = float.NegativeInfinity;
			for (int i = 0; i < s_ShapeCount; i++)
			{
				PhysicsShape shape = s_Shapes[i];
				if (!shape.built)
				{
					continue;
				}
				if (shape.min.z < lo) lo = shape.min.z;
				if (shape.max.z > hi) hi = shape.max.z;
			}
			const float bodyMargin = 1f;
			lo -= bodyMargin;
			hi += bodyMargin;
			int count = 1;
			float depth = SliceDepth;
			if (hi > lo && !float.IsInfinity(hi - lo) && !float.IsNaN(hi - lo))
			{
				depth = Math.Max(SliceDepth, (hi - lo) / MaxSlices);
				count = Math.Min(MaxSlices, (int)((hi - lo) / depth) + 1);
			}
			else
			{
				lo = 0f;
			}
			if (s_Slices.Length < count)
			{
				List<PhysicsShape>[] slices = new List<PhysicsShape>[Math.Max(count, s_Slices.Length * 2)];
				Array.Copy(s_Slices, slices, s_Slices.Length);
				for (int i = s_Slices.Length; i < slices.Length; i++)
				{
					slices[i] = new List<PhysicsShape>();
				}
				s_Slices = slices;
			}
			for (int i = 0; i < s_Slices.Length; i++)
			{
				s_Slices[i].Clear();
			}
			s_WideShapes.Clear();
			s_SliceCount = count;
			s_SliceStart = lo;
			s_SliceDepth = depth;

			for (int i = 0; i < s_ShapeCount; i++)
			{
				PhysicsShape shape = s_Shapes[i];
				if (!shape.built)
				{
					continue;
				}
				float margin = shape.body != null && shape.body.dynamic ? bodyMargin : 0f;
				int first = SliceOf(shape.min.z - margin);
				int last = SliceOf(shape.max.z + margin);
				if (last - first >= MaxSlicesPerShape)
				{
					s_WideShapes.Add(shape);
					continue;
				}
				for (int slice = first; slice <= last; slice++)
				{
					s_Slices[slice].Add(shape);
				}
			}
		}

		/// <summary> The slice of z, clamped into the index. </summary>
		static int SliceOf(float z)
		{
			float f = (z - s_SliceStart) / s_SliceDepth;
			if (!(f > 0f))
			{
				return 0;
			}
			if (f >= s_SliceCount - 1)
			{
				return s_SliceCount - 1;
			}
			return (int)f;
		}

		/// <summary> The pairs (a moving body's shape, another shape) whose boxes are near enough to touch. </summary>
		static void FindCandidates()
		{
			s_CandidateA.Clear();
			s_CandidateB.Clear();
			// Other moving bodies may be pushed by the time the pair is solved: a margin.
			const float margin = ContactOffset + 0.5f;
			for (int b = 0; b < s_BodyCount; b++)
			{
				PhysicsBody body = s_Bodies[b];
				if (!body.dynamic)
				{
					continue;
				}
				foreach (PhysicsShape shape in body.shapes)
				{
					if (!shape.solid)
					{
						continue;
					}
					int stamp = ++s_QueryStamp;
					int first = SliceOf(shape.min.z - margin - StaleMargin);
					int last = SliceOf(shape.max.z + margin + StaleMargin);
					for (int slice = first; slice <= last + 1; slice++)
					{
						List<PhysicsShape> others = slice <= last ? s_Slices[slice] : s_WideShapes;
						for (int i = 0; i < others.Count; i++)
						{
							PhysicsShape other = others[i];
							if (other.stamp == stamp)
							{
								continue;
							}
							other.stamp = stamp;
							if (!other.solid || other.body == body)
							{
								continue;
							}
							// A pair of moving bodies is taken once, from the first of them.
							if (other.body != null && other.body.dynamic && other.body.index < body.index)
							{
								continue;
							}
							if (other.builtStep != s_Steps)
							{
								// Last seen some steps ago: if it is near, see where it is now.
								if (!Near(shape, other, margin + StaleMargin))
								{
									continue;
								}
								other.collider.BuildShape(other);
								other.builtStep = s_Steps;
							}
							if (!Near(shape, other, margin))
							{
								continue;
							}
							if (s_Ignored.Count > 0 && s_Ignored.Contains(new ColliderPair(shape.collider, other.collider)))
							{
								continue;
							}
							s_CandidateA.Add(shape);
							s_CandidateB.Add(other);
						}
					}
				}
			}
		}

		static bool Near(PhysicsShape a, PhysicsShape b, float margin)
		{
			return !(a.min.x > b.max.x + margin || a.max.x < b.min.x - margin ||
				a.min.y > b.max.y + margin || a.max.y < b.min.y - margin ||
				a.min.z > b.max.z + margin || a.max.z < b.min.z - margin);
		}

		/// <summary> One raycast: tests shapes and keeps the nearest hit. </summary>
		struct RayQuery
		{
			public Vector3 origin;
			public Vector3 dir;
			public float best;
			public int layerMask;
			public int stamp;
			public PhysicsShape hit;
			public Vector3 normal;

			public void Test(PhysicsShape shape)
			{
				if (shape.stamp == stamp)
				{
					return;
				}
				shape.stamp = stamp;
				if (!shape.built)
				{
					return;
				}
				if (shape.builtStep != s_Steps && ReferenceEquals(shape.rigidbody, null))
				{
					// Last seen some steps ago: if the ray passes near, see where it is now.
					Vector3 stale = new Vector3(StaleMargin, StaleMargin, StaleMargin);
					if (!RayHitsBox(shape.min - stale, shape.max + stale, origin, dir, best) || shape.collider == null)
					{
						return;
					}
					shape.collider.BuildShape(shape);
					shape.builtStep = s_Steps;
				}
				if (!RayHitsBox(shape.min, shape.max, origin, dir, best))
				{
					return;
				}
				Collider collider = shape.collider;
				if (collider == null || !collider.enabled)
				{
					return;
				}
				GameObject go = collider.gameObject;
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					return;
				}
				float distance;
				Vector3 n;
				if (shape.Raycast(origin, dir, best, out distance, out n))
				{
					best = distance;
					hit = shape;
					normal = n;
				}
			}
		}

		// ---- Contacts ----

		/// <summary> Solves one pair once; true when it pushed something. </summary>
		static bool Resolve(PhysicsShape shape, PhysicsShape other)
		{
			float depth;
			Vector3 normal, point;
			if (!PhysicsShape.Contact(shape, other, out depth, out normal, out point))
			{
				return false;
			}
			if (depth > -ContactOffset)
			{
				ColliderPair pair = new ColliderPair(shape.collider, other.collider);
				if (s_TouchingNow.Add(pair))
				{
					// Once a step for each touching pair: how each side would turn to lie on the other.
					shape.body.AddSettle(shape, normal, depth);
					if (other.body != null && other.body.dynamic)
					{
						other.body.AddSettle(other, -normal, depth);
					}
					if (!s_Touching.Contains(pair))
					{
						Vector3 otherVelocity = other.body != null && other.body.dynamic ? other.body.velocityBefore : Vector3.zero;
						s_Events.Add(new ContactEvent(shape, other, point, normal, shape.body.velocityBefore, otherVelocity));
					}
				}
			}
			if (depth <= 0f)
			{
				return false;
			}

			PhysicsBody a = shape.body;
			PhysicsBody b = other.body != null && other.body.dynamic ? other.body : null;
			float wa = a.inverseMass;
			float wb = b != null ? b.inverseMass : 0f;
			float sum = wa + wb;
			if (sum <= 0f)
			{
				return false;
			}
			a.Push(normal * (depth * wa / sum));
			if (b != null)
			{
				b.Push(normal * (-depth * wb / sum));
			}

			Vector3 relative = a.velocity - (b != null ? b.velocity : Vector3.zero);
			float approach = Vector3.Dot(relative, normal);
			if (approach < 0f)
			{
				float impulse = -approach / sum;
				a.velocity = a.rigidbody.FreezeLinear(a.velocity + normal * (impulse * wa));
				if (b != null)
				{
					b.velocity = b.rigidbody.FreezeLinear(b.velocity - normal * (impulse * wb));
				}
			}
			return true;
		}

		static void SendEvents()
		{
			if (s_Events.Count == 0)
			{
				return;
			}
			ContactEvent[] events = s_Events.ToArray();
			s_Events.Clear();
			foreach (ContactEvent e in events)
			{
				Collider self = e.shape.collider;
				Collider other = e.other.collider;
				Rigidbody selfBody = e.shape.rigidbody;
				Rigidbody otherBody = e.other.rigidbody;

				GameObject selfTarget = selfBody != null ? selfBody.gameObject : (self != null ? self.gameObject : null);
				if (selfTarget != null)
				{
					ContactPoint[] contacts = { new ContactPoint(e.point, e.normal, self, other) };
					Send(selfTarget, new Collision(other, otherBody, e.otherVelocity - e.selfVelocity, contacts));
				}

				GameObject otherTarget = otherBody != null ? otherBody.gameObject : (other != null ? other.gameObject : null);
				if (otherTarget != null)
				{
					ContactPoint[] contacts = { new ContactPoint(e.point, -e.normal, other, self) };
					Send(otherTarget, new Collision(self, selfBody, e.selfVelocity - e.otherVelocity, contacts));
				}
			}
		}

		static void Send(GameObject target, Collision collision)
		{
			if (target == null)
			{
				return;
			}
			target.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}

		static void PruneIgnored()
		{
			if (s_Ignored.Count == 0)
			{
				return;
			}
			s_Ignored.RemoveWhere(pair => pair.a == null || pair.b == null);
		}

		// ---- Mass ----

		/// <summary> The centre of mass from the body's colliders, in its own space. </summary>
		internal static Vector3 ComputeCenterOfMass(Rigidbody rigidbody)
		{
			PhysicsBody body = new PhysicsBody();
			body.Reset(rigidbody, 0);
			foreach (Collider collider in rigidbody.GetComponentsInChildren<Collider>())
			{
				if (collider.attachedRigidbody != rigidbody || collider.isTrigger || !collider.IsLive())
				{
					continue;
				}
				PhysicsShape shape = new PhysicsShape();
				shape.collider = collider;
				collider.BuildShape(shape);
				shape.solid = true;
				body.shapes.Add(shape);
			}
			body.ComputeMass();
			return body.centerOfMass;
		}

		internal static Quaternion NormalizeRotation(Quaternion q)
		{
			float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (length < 1E-09f)
			{
				return Quaternion.identity;
			}
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		// ---- Queries ----

		/// <summary> Whether the ray meets the box (min, max) within maxDistance (slab test). </summary>
		static bool RayHitsBox(Vector3 min, Vector3 max, Vector3 origin, Vector3 dir, float maxDistance)
		{
			float near = 0f;
			float far = maxDistance;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
				float d = axis == 0 ? dir.x : axis == 1 ? dir.y : dir.z;
				float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
				float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
				if (Math.Abs(d) < 1E-12f)
				{
					if (o < lo - PhysicsShape.SurfaceTolerance || o > hi + PhysicsShape.SurfaceTolerance)
					{
						return false;
					}
					continue;
				}
				float t1 = (lo - o) / d;
				float t2 = (hi - o) / d;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near) near = t1;
				if (t2 < far) far = t2;
				if (near > far + PhysicsShape.SurfaceTolerance)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary> Two colliders, in either order, compared by reference. </summary>
		struct ColliderPair : IEquatable<ColliderPair>
		{
			public readonly Collider a;
			public readonly Collider b;

			public ColliderPair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(ColliderPair other)
			{
				return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b)) || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
			}

			public override bool Equals(object obj)
			{
				return obj is ColliderPair && Equals((ColliderPair)obj);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
			}
		}

		struct ContactEvent
		{
			public readonly PhysicsShape shape;
			public readonly PhysicsShape other;
			public readonly Vector3 point;
			public readonly Vector3 normal;
			public readonly Vector3 selfVelocity;
			public readonly Vector3 otherVelocity;

			public ContactEvent(PhysicsShape shape, PhysicsShape other, Vector3 point, Vector3 normal, Vector3 selfVelocity, Vector3 otherVelocity)
			{
				// The shapes are reused by later steps: keep copies of what the messages need.
				this.shape = shape.CopyRefs();
				this.other = other.CopyRefs();
				this.point = point;
				this.normal = normal;
				this.selfVelocity = selfVelocity;
				this.otherVelocity = otherVelocity;
			}
		}
	}

	/// <summary> A rigidbody during one step: its shapes, mass and the pushes it got. </summary>
	internal sealed class PhysicsBody
	{
		internal Rigidbody rigidbody;
		internal int index;
		internal bool dynamic;
		internal readonly List<PhysicsShape> shapes = new List<PhysicsShape>();
		internal float inverseMass;
		internal Vector3 inertia;
		internal Vector3 centerOfMass;
		internal Vector3 velocity;
		internal Vector3 velocityBefore;
		internal Vector3 push;
		// The step's floor contacts: the turns (axis times angle) that would lay the shapes on them, and
		// their normals, weighted by depth.
		internal Vector3 settle;
		internal Vector3 settleNormal;
		internal float settleWeight;

		internal void Reset(Rigidbody rigidbody, int index)
		{
			this.rigidbody = rigidbody;
			this.index = index;
			dynamic = false;
			shapes.Clear();
			inverseMass = 0f;
			inertia = Vector3.one;
			centerOfMass = Vector3.zero;
			velocity = Vector3.zero;
			velocityBefore = Vector3.zero;
			push = Vector3.zero;
			settle = Vector3.zero;
			settleNormal = Vector3.zero;
			settleWeight = 0f;
		}

		/// <summary>
		/// A contact of one of the body's shapes with a surface of normal n (towards the shape) that holds it
		/// up against gravity (a floor, not a wall or a ceiling): the turn that lays the shape on it - a
		/// capsule's axis into the surface's plane, a box's face nearest to it flat on it.
		/// </summary>
		internal void AddSettle(PhysicsShape shape, Vector3 n, float depth)
		{
			Vector3 g = Physics.gravity;
			if (!shape.solid || !rigidbody.useGravity || g.sqrMagnitude < 1E-06f || Vector3.Dot(n, -g.normalized) < 0.5f)
			{
				return;
			}
			Vector3 turn;
			if (shape.kind == PhysicsShape.CapsuleKind)
			{
				Vector3 axis = shape.p1 - shape.p0;
				if (axis.sqrMagnitude < 1E-08f)
				{
					return;
				}
				axis = axis.normalized;
				Vector3 k = Vector3.Cross(n, axis);
				float across = k.magnitude;
				if (across < 1E-03f)
				{
					return;
				}
				turn = k * ((float)Math.Asin(Mathf.Clamp(Vector3.Dot(axis, n), -1f, 1f)) / across);
			}
			else
			{
				Vector3 face = shape.ax;
				if (Math.Abs(Vector3.Dot(shape.ay, n)) > Math.Abs(Vector3.Dot(face, n))) face = shape.ay;
				if (Math.Abs(Vector3.Dot(shape.az, n)) > Math.Abs(Vector3.Dot(face, n))) face = shape.az;
				if (Vector3.Dot(face, n) < 0f) face = -face;
				Vector3 k = Vector3.Cross(face, n);
				float across = k.magnitude;
				turn = across < 1E-06f ? Vector3.zero : k * ((float)Math.Acos(Mathf.Clamp(Vector3.Dot(face, n), -1f, 1f)) / across);
			}
			float weight = Math.Max(depth, 0f) + Physics.ContactOffset;
			settle += turn * weight;
			settleNormal += n * weight;
			settleWeight += weight;
		}

		/// <summary>
		/// Mass spread over the solid shapes by volume: the centre of mass and the inertia about the body's
		/// own axes through it (the diagonal of the tensor).
		/// </summary>
		internal void ComputeMass()
		{
			float mass = rigidbody.mass;
			inverseMass = 1f / mass;
			Transform t = rigidbody.transform;
			Vector3 position = t.position;
			Quaternion rotation = t.rotation;
			Quaternion inverse = Quaternion.Inverse(rotation);

			float volume = 0f;
			Vector3 weighted = Vector3.zero;
			foreach (PhysicsShape shape in shapes)
			{
				if (!shape.solid)
				{
					continue;
				}
				float v = shape.Volume();
				volume += v;
				weighted += (inverse * (shape.center - position)) * v;
			}
			if (rigidbody.CenterOfMassSet)
			{
				centerOfMass = rigidbody.ExplicitCenterOfMass;
			}
			else
			{
				centerOfMass = volume > 0f ? weighted / volume : Vector3.zero;
			}
			if (volume <= 0f)
			{
				// No shape: a unit cube's inertia.
				inertia = Vector3.one * (mass / 6f);
				return;
			}

			Vector3 ex = rotation * Vector3.right, ey = rotation * Vector3.up, ez = rotation * Vector3.forward;
			Vector3 com = position + rotation * centerOfMass;
			Vector3 sum = Vector3.zero;
			foreach (PhysicsShape shape in shapes)
			{
				if (!shape.solid)
				{
					continue;
				}
				float m = mass * shape.Volume() / volume;
				Vector3 d = shape.center - com;
				sum.x += shape.MomentAbout(ex, m) + m * (d.sqrMagnitude - Sq(Vector3.Dot(d, ex)));
				sum.y += shape.MomentAbout(ey, m) + m * (d.sqrMagnitude - Sq(Vector3.Dot(d, ey)));
				sum.z += shape.MomentAbout(ez, m) + m * (d.sqrMagnitude - Sq(Vector3.Dot(d, ez)));
			}
			float floor = mass * 1E-04f;
			inertia = new Vector3(Math.Max(sum.x, floor), Math.Max(sum.y, floor), Math.Max(sum.z, floor));
		}

		/// <summary> The shapes again from the transforms, after the body moved. </summary>
		internal void RebuildShapes()
		{
			foreach (PhysicsShape shape in shapes)
			{
				shape.collider.BuildShape(shape);
			}
		}

		/// <summary> Moves the body (its shapes now, its transform at the end of the step). </summary>
		internal void Push(Vector3 delta)
		{
			delta = rigidbody.FreezeLinear(delta);
			push += delta;
			foreach (PhysicsShape shape in shapes)
			{
				shape.Translate(delta);
			}
		}

		static float Sq(float x)
		{
			return x * x;
		}
	}

	/// <summary>
	/// A collider's shape in the world: an oriented box (center, unit axes, half sizes) or a capsule (a
	/// segment p0-p1 and a radius; a sphere when p0 = p1), with its world box (min, max).
	/// </summary>
	internal sealed class PhysicsShape
	{
		internal const int BoxKind = 0;
		internal const int CapsuleKind = 1;

		internal Collider collider;
		internal Rigidbody rigidbody;
		internal PhysicsBody body;
		internal bool built;
		internal int builtStep;
		internal bool solid;
		internal int stamp;
		internal int kind;
		internal Vector3 center;
		internal Vector3 ax, ay, az;
		internal Vector3 half;
		internal Vector3 p0, p1;
		internal float radius;
		internal Vector3 min, max;

		internal PhysicsShape CopyRefs()
		{
			PhysicsShape copy = new PhysicsShape();
			copy.collider = collider;
			copy.rigidbody = rigidbody;
			return copy;
		}

		internal void SetBox(Transform t, Vector3 localCenter, Vector3 localSize)
		{
			Vector3 position = t.position;
			Quaternion rotation = t.rotation;
			Vector3 scale = t.lossyScale;
			kind = BoxKind;
			center = position + rotation * Vector3.Scale(localCenter, scale);
			ax = rotation * Vector3.right;
			ay = rotation * Vector3.up;
			az = rotation * Vector3.forward;
			half = new Vector3(Math.Abs(localSize.x * scale.x) * 0.5f, Math.Abs(localSize.y * scale.y) * 0.5f, Math.Abs(localSize.z * scale.z) * 0.5f);
			radius = 0f;
			p0 = p1 = center;
			Vector3 extent = new Vector3(
				Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
				Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
				Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
			min = center - extent;
			max = center + extent;
		}

		internal void SetCapsule(Transform t, Vector3 localCenter, float localRadius, float localHeight, int direction)
		{
			Vector3 position = t.position;
			Quaternion rotation = t.rotation;
			Vector3 scale = t.lossyScale;
			float sx = Math.Abs(scale.x), sy = Math.Abs(scale.y), sz = Math.Abs(scale.z);
			Vector3 axis;
			float axisScale, radiusScale;
			switch (direction)
			{
				case 0:
					axis = Vector3.right;
					axisScale = sx;
					radiusScale = Math.Max(sy, sz);
					break;
				case 2:
					axis = Vector3.forward;
					axisScale = sz;
					radiusScale = Math.Max(sx, sy);
					break;
				default:
					axis = Vector3.up;
					axisScale = sy;
					radiusScale = Math.Max(sx, sz);
					break;
			}
			kind = CapsuleKind;
			center = position + rotation * Vector3.Scale(localCenter, scale);
			radius = Math.Abs(localRadius) * radiusScale;
			float halfSegment = Math.Max(0f, Math.Abs(localHeight) * axisScale * 0.5f - radius);
			Vector3 worldAxis = rotation * axis;
			p0 = center - worldAxis * halfSegment;
			p1 = center + worldAxis * halfSegment;
			ax = rotation * Vector3.right;
			ay = rotation * Vector3.up;
			az = rotation * Vector3.forward;
			half = Vector3.zero;
			Vector3 r = new Vector3(radius, radius, radius);
			min = Vector3.Min(p0, p1) - r;
			max = Vector3.Max(p0, p1) + r;
		}

		internal void Translate(Vector3 d)
		{
			center += d;
			p0 += d;
			p1 += d;
			min += d;
			max += d;
		}

		internal float Volume()
		{
			if (kind == BoxKind)
			{
				return Math.Max(8f * half.x * half.y * half.z, 1E-06f);
			}
			float length = (p1 - p0).magnitude;
			return Math.Max((float)(Math.PI * radius * radius * length + 4.0 / 3.0 * Math.PI * radius * radius * radius), 1E-06f);
		}

		/// <summary> The moment of inertia about an axis (unit) through the shape's centre, for mass m. </summary>
		internal float MomentAbout(Vector3 axis, float m)
		{
			if (kind == BoxKind)
			{
				float wx = 2f * half.x, wy = 2f * half.y, wz = 2f * half.z;
				float ix = m * (wy * wy + wz * wz) / 12f;
				float iy = m * (wx * wx + wz * wz) / 12f;
				float iz = m * (wx * wx + wy * wy) / 12f;
				float cx = Vector3.Dot(axis, ax), cy = Vector3.Dot(axis, ay), cz = Vector3.Dot(axis, az);
				return ix * cx * cx + iy * cy * cy + iz * cz * cz;
			}
			// A capsule as a solid cylinder of its full length.
			Vector3 segment = p1 - p0;
			float segmentLength = segment.magnitude;
			float length = segmentLength + 2f * radius;
			float along = m * radius * radius * 0.5f;
			float across = m * (3f * radius * radius + length * length) / 12f;
			if (segmentLength < 1E-06f)
			{
				return 0.4f * m * radius * radius;
			}
			float c = Vector3.Dot(axis, segment / segmentLength);
			return along * c * c + across * (1f - c * c);
		}

		// ---- Raycast ----

		// A ray that starts this near the surface counts as starting on it (outside), not inside.
		internal const float SurfaceTolerance = 1E-04f;

		/// <summary> Where the ray (unit direction) enters the shape within maxDistance; not if it starts inside. </summary>
		internal bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			if (kind == BoxKind)
			{
				return RaycastBox(origin, dir, maxDistance, out distance, out normal);
			}
			return RaycastCapsule(origin, dir, maxDistance, out distance, out normal);
		}

		bool RaycastBox(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 rel = origin - center;
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			int nearAxis = -1;
			float nearSign = 1f;
			bool inside = true;
			for (int axis = 0; axis < 3; axis++)
			{
				Vector3 u = axis == 0 ? ax : axis == 1 ? ay : az;
				float h = axis == 0 ? half.x : axis == 1 ? half.y : half.z;
				float o = Vector3.Dot(rel, u);
				float d = Vector3.Dot(dir, u);
				if (Math.Abs(o) > h - SurfaceTolerance)
				{
					inside = false;
				}
				if (Math.Abs(d) < 1E-12f)
				{
					if (Math.Abs(o) > h + SurfaceTolerance)
					{
						return false;
					}
					continue;
				}
				float t1 = (-h - o) / d;
				float t2 = (h - o) / d;
				float entrySign = d > 0f ? -1f : 1f;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					nearAxis = axis;
					nearSign = entrySign;
				}
				if (t2 < far)
				{
					far = t2;
				}
			}
			if (inside || nearAxis < 0 || near > far + SurfaceTolerance || near < -SurfaceTolerance || near > maxDistance)
			{
				return false;
			}
			distance = Math.Max(near, 0f);
			normal = (nearAxis == 0 ? ax : nearAxis == 1 ? ay : az) * nearSign;
			return true;
		}

		bool RaycastCapsule(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			float r2 = radius * radius;
			float inner = radius - SurfaceTolerance;
			if (inner > 0f && (origin - ClosestOnSegment(p0, p1, origin)).sqrMagnitude < inner * inner)
			{
				return false;
			}
			float best = float.PositiveInfinity;
			// The round ends.
			best = Math.Min(best, RaySphere(origin, dir, p0, r2));
			best = Math.Min(best, RaySphere(origin, dir, p1, r2));
			// The side.
			Vector3 ba = p1 - p0;
			float baba = Vector3.Dot(ba, ba);
			if (baba > 1E-12f)
			{
				Vector3 oa = origin - p0;
				float bard = Vector3.Dot(ba, dir);
				float baoa = Vector3.Dot(ba, oa);
				float rdoa = Vector3.Dot(dir, oa);
				float oaoa = Vector3.Dot(oa, oa);
				float a = baba - bard * bard;
				float b = baba * rdoa - baoa * bard;
				float c = baba * oaoa - baoa * baoa - r2 * baba;
				float h = b * b - a * c;
				if (a > 1E-12f && h >= 0f)
				{
					float t = (-b - (float)Math.Sqrt(h)) / a;
					float y = baoa + t * bard;
					if (t >= -SurfaceTolerance && y > 0f && y < baba)
					{
						best = Math.Min(best, Math.Max(t, 0f));
					}
				}
			}
			if (float.IsInfinity(best) || best > maxDistance)
			{
				return false;
			}
			distance = best;
			Vector3 point = origin + dir * best;
			normal = (point - ClosestOnSegment(p0, p1, point)).normalized;
			return true;
		}

		static float RaySphere(Vector3 origin, Vector3 dir, Vector3 centre, float r2)
		{
			Vector3 oc = origin - centre;
			float b = Vector3.Dot(oc, dir);
			float c = Vector3.Dot(oc, oc) - r2;
			float h = b * b - c;
			if (h < 0f)
			{
				return float.PositiveInfinity;
			}
			float t = -b - (float)Math.Sqrt(h);
			return t >= -SurfaceTolerance ? Math.Max(t, 0f) : float.PositiveInfinity;
		}

		// ---- Contacts ----

		/// <summary>
		/// How deep shape s is in shape o (negative: the gap between them), the normal from o towards s and a
		/// point of contact. False when the pair cannot be worked out.
		/// </summary>
		internal static bool Contact(PhysicsShape s, PhysicsShape o, out float depth, out Vector3 normal, out Vector3 point)
		{
			if (s.kind == CapsuleKind && o.kind == CapsuleKind)
			{
				return CapsuleCapsule(s, o, out depth, out normal, out point);
			}
			if (s.kind == CapsuleKind && o.kind == BoxKind)
			{
				return CapsuleBox(s, o, out depth, out normal, out point);
			}
			if (s.kind == BoxKind && o.kind == CapsuleKind)
			{
				bool found = CapsuleBox(o, s, out depth, out normal, out point);
				normal = -normal;
				return found;
			}
			return BoxBox(s, o, out depth, out normal, out point);
		}

		static bool CapsuleCapsule(PhysicsShape s, PhysicsShape o, out float depth, out Vector3 normal, out Vector3 point)
		{
			Vector3 cs, co;
			ClosestBetweenSegments(s.p0, s.p1, o.p0, o.p1, out cs, out co);
			Vector3 d = cs - co;
			float distance = d.magnitude;
			if (distance > 1E-06f)
			{
				normal = d / distance;
			}
			else
			{
				Vector3 between = s.center - o.center;
				normal = between.sqrMagnitude > 1E-12f ? between.normalized : Vector3.up;
			}
			depth = s.radius + o.radius - distance;
			point = co + normal * o.radius;
			return true;
		}

		/// <summary>
		/// Capsule (or sphere) s against box o: the deepest point of the segment, found by narrowing down on the
		/// box's signed distance along it (which is convex), worked in the box's own axes.
		/// </summary>
		static bool CapsuleBox(PhysicsShape s, PhysicsShape o, out float depth, out Vector3 normal, out Vector3 point)
		{
			float hx = o.half.x, hy = o.half.y, hz = o.half.z;
			float rx = s.p0.x - o.center.x, ry = s.p0.y - o.center.y, rz = s.p0.z - o.center.z;
			float ax0 = rx * o.ax.x + ry * o.ax.y + rz * o.ax.z;
			float ay0 = rx * o.ay.x + ry * o.ay.y + rz * o.ay.z;
			float az0 = rx * o.az.x + ry * o.az.y + rz * o.az.z;
			rx = s.p1.x - o.center.x; ry = s.p1.y - o.center.y; rz = s.p1.z - o.center.z;
			float dx = rx * o.ax.x + ry * o.ax.y + rz * o.ax.z - ax0;
			float dy = rx * o.ay.x + ry * o.ay.y + rz * o.ay.z - ay0;
			float dz = rx * o.az.x + ry * o.az.y + rz * o.az.z - az0;

			// Far apart along one of the box's axes: no contact to work out.
			float reach = s.radius + 1f;
			if (Math.Min(ax0, ax0 + dx) > hx + reach || Math.Max(ax0, ax0 + dx) < -hx - reach ||
				Math.Min(ay0, ay0 + dy) > hy + reach || Math.Max(ay0, ay0 + dy) < -hy - reach ||
				Math.Min(az0, az0 + dz) > hz + reach || Math.Max(az0, az0 + dz) < -hz - reach)
			{
				depth = float.NegativeInfinity;
				normal = Vector3.up;
				point = s.center;
				return false;
			}

			float t = 0f;
			if (dx * dx + dy * dy + dz * dz > 1E-10f)
			{
				// Golden-section search for the least signed distance on t in [0, 1].
				const float g = 0.618034f;
				float lo = 0f, hi = 1f;
				float m1 = hi - g, m2 = lo + g;
				float f1 = LocalBoxDistance(ax0 + dx * m1, ay0 + dy * m1, az0 + dz * m1, hx, hy, hz);
				float f2 = LocalBoxDistance(ax0 + dx * m2, ay0 + dy * m2, az0 + dz * m2, hx, hy, hz);
				for (int i = 0; i < 22; i++)
				{
					if (f1 < f2)
					{
						hi = m2;
						m2 = m1;
						f2 = f1;
						m1 = hi - g * (hi - lo);
						f1 = LocalBoxDistance(ax0 + dx * m1, ay0 + dy * m1, az0 + dz * m1, hx, hy, hz);
					}
					else
					{
						lo = m1;
						m1 = m2;
						f1 = f2;
						m2 = lo + g * (hi - lo);
						f2 = LocalBoxDistance(ax0 + dx * m2, ay0 + dy * m2, az0 + dz * m2, hx, hy, hz);
					}
				}
				t = (lo + hi) * 0.5f;
				float ft = LocalBoxDistance(ax0 + dx * t, ay0 + dy * t, az0 + dz * t, hx, hy, hz);
				// In case the narrowing settled short of an end that is deeper.
				if (LocalBoxDistance(ax0, ay0, az0, hx, hy, hz) < ft - 1E-05f)
				{
					t = 0f;
				}
				else if (LocalBoxDistance(ax0 + dx, ay0 + dy, az0 + dz, hx, hy, hz) < ft - 1E-05f)
				{
					t = 1f;
				}
			}
			Vector3 p = s.p0 + (s.p1 - s.p0) * t;
			float distance = o.BoxDistance(p, out normal);
			depth = s.radius - distance;
			point = p - normal * distance;
			return true;
		}

		/// <summary> Signed distance from a point in the box's own axes to a box of half sizes hx, hy, hz. </summary>
		static float LocalBoxDistance(float x, float y, float z, float hx, float hy, float hz)
		{
			float qx = (x < 0f ? -x : x) - hx;
			float qy = (y < 0f ? -y : y) - hy;
			float qz = (z < 0f ? -z : z) - hz;
			if (qx > 0f || qy > 0f || qz > 0f)
			{
				float ox = qx > 0f ? qx : 0f, oy = qy > 0f ? qy : 0f, oz = qz > 0f ? qz : 0f;
				return (float)Math.Sqrt(ox * ox + oy * oy + oz * oz);
			}
			return qx > qy ? (qx > qz ? qx : qz) : (qy > qz ? qy : qz);
		}

		/// <summary> Signed distance from p to this box (negative inside). </summary>
		float BoxDistance(Vector3 p)
		{
			Vector3 rel = p - center;
			float qx = Math.Abs(Vector3.Dot(rel, ax)) - half.x;
			float qy = Math.Abs(Vector3.Dot(rel, ay)) - half.y;
			float qz = Math.Abs(Vector3.Dot(rel, az)) - half.z;
			float ox = Math.Max(qx, 0f), oy = Math.Max(qy, 0f), oz = Math.Max(qz, 0f);
			float outside = (float)Math.Sqrt(ox * ox + oy * oy + oz * oz);
			float inside = Math.Min(Math.Max(qx, Math.Max(qy, qz)), 0f);
			return outside + inside;
		}

		/// <summary> Signed distance from p to this box, and the outward direction of the nearest surface. </summary>
		float BoxDistance(Vector3 p, out Vector3 normal)
		{
			Vector3 rel = p - center;
			float lx = Vector3.Dot(rel, ax), ly = Vector3.Dot(rel, ay), lz = Vector3.Dot(rel, az);
			float qx = Math.Abs(lx) - half.x;
			float qy = Math.Abs(ly) - half.y;
			float qz = Math.Abs(lz) - half.z;
			if (qx > 0f || qy > 0f || qz > 0f)
			{
				float ox = Math.Max(qx, 0f) * Sign(lx);
				float oy = Math.Max(qy, 0f) * Sign(ly);
				float oz = Math.Max(qz, 0f) * Sign(lz);
				float length = (float)Math.Sqrt(ox * ox + oy * oy + oz * oz);
				normal = (ax * ox + ay * oy + az * oz) / length;
				return length;
			}
			if (qx >= qy && qx >= qz)
			{
				normal = ax * Sign(lx);
				return qx;
			}
			if (qy >= qz)
			{
				normal = ay * Sign(ly);
				return qy;
			}
			normal = az * Sign(lz);
			return qz;
		}

		/// <summary> Box s against box o by separating axes: the axis of least overlap. </summary>
		static bool BoxBox(PhysicsShape s, PhysicsShape o, out float depth, out Vector3 normal, out Vector3 point)
		{
			Vector3 between = s.center - o.center;
			float best = float.PositiveInfinity;
			Vector3 bestAxis = Vector3.up;
			Vector3[] sAxes = { s.ax, s.ay, s.az };
			Vector3[] oAxes = { o.ax, o.ay, o.az };
			for (int i = 0; i < 15; i++)
			{
				Vector3 axis;
				bool edge = false;
				if (i < 3)
				{
					axis = sAxes[i];
				}
				else if (i < 6)
				{
					axis = oAxes[i - 3];
				}
				else
				{
					axis = Vector3.Cross(sAxes[(i - 6) / 3], oAxes[(i - 6) % 3]);
					float length = axis.magnitude;
					if (length < 1E-04f)
					{
						continue;
					}
					axis /= length;
					edge = true;
				}
				float rs = s.half.x * Math.Abs(Vector3.Dot(s.ax, axis)) + s.half.y * Math.Abs(Vector3.Dot(s.ay, axis)) + s.half.z * Math.Abs(Vector3.Dot(s.az, axis));
				float ro = o.half.x * Math.Abs(Vector3.Dot(o.ax, axis)) + o.half.y * Math.Abs(Vector3.Dot(o.ay, axis)) + o.half.z * Math.Abs(Vector3.Dot(o.az, axis));
				float separation = Vector3.Dot(between, axis);
				float overlap = rs + ro - Math.Abs(separation);
				// Faces are preferred over edges when nearly as good, so a box resting on a face stays steady.
				float score = edge ? overlap * 1.05f + 1E-03f : overlap;
				if (score < best)
				{
					best = score;
					bestAxis = separation >= 0f ? axis : -axis;
				}
			}
			normal = bestAxis;
			// The overlap along the chosen axis (the score may carry the edge bias).
			float rs2 = s.half.x * Math.Abs(Vector3.Dot(s.ax, normal)) + s.half.y * Math.Abs(Vector3.Dot(s.ay, normal)) + s.half.z * Math.Abs(Vector3.Dot(s.az, normal));
			float ro2 = o.half.x * Math.Abs(Vector3.Dot(o.ax, normal)) + o.half.y * Math.Abs(Vector3.Dot(o.ay, normal)) + o.half.z * Math.Abs(Vector3.Dot(o.az, normal));
			depth = rs2 + ro2 - Math.Abs(Vector3.Dot(between, normal));

			// The contact point: the corners of each box inside the other, or the middle of the boxes' overlap.
			Vector3 sum = Vector3.zero;
			int count = 0;
			for (int corner = 0; corner < 8; corner++)
			{
				Vector3 cs = s.Corner(corner);
				if (o.BoxDistance(cs) <= ContactOffsetForPoints)
				{
					sum += cs;
					count++;
				}
				Vector3 co = o.Corner(corner);
				if (s.BoxDistance(co) <= ContactOffsetForPoints)
				{
					sum += co;
					count++;
				}
			}
			if (count > 0)
			{
				point = sum / count;
			}
			else
			{
				Vector3 lo = Vector3.Max(s.min, o.min);
				Vector3 hi = Vector3.Min(s.max, o.max);
				point = (lo + hi) * 0.5f;
			}
			return true;
		}

		const float ContactOffsetForPoints = Physics.ContactOffset;

		Vector3 Corner(int index)
		{
			return center
				+ ax * ((index & 1) == 0 ? -half.x : half.x)
				+ ay * ((index & 2) == 0 ? -half.y : half.y)
				+ az * ((index & 4) == 0 ? -half.z : half.z);
		}

		static float Sign(float v)
		{
			return v < 0f ? -1f : 1f;
		}

		static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float length2 = Vector3.Dot(ab, ab);
			if (length2 < 1E-12f)
			{
				return a;
			}
			float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / length2);
			return a + ab * t;
		}

		/// <summary> The closest points of segments p1-q1 and p2-q2. </summary>
		static void ClosestBetweenSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1;
			Vector3 d2 = q2 - p2;
			Vector3 r = p1 - p2;
			float a = Vector3.Dot(d1, d1);
			float e = Vector3.Dot(d2, d2);
			float f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1E-10f && e <= 1E-10f)
			{
				c1 = p1;
				c2 = p2;
				return;
			}
			if (a <= 1E-10f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1E-10f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom > 1E-10f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}
	}
}
