/*
 * Drives one racing craft on a track made of solid and water pieces. Each physics step raycasts
 * down for the ground height and normal, holds the body on water surfaces, works out whether it is
 * airborne or grounded, eases visual yaw, roll and a spring-like bob, and runs wave particles and
 * sound. It then moves speed toward a normal or fast target and pushes the Rigidbody forward.
 * OnCollisionEnter handles landings, ramp bumps, obstacle pushes and wall hits, and Crash switches
 * the body into tumbling or sinking physics. FixedUpdate reads currentSkin, so SetSkin has to run
 * before it, and StartMoving sets the speed targets, which stay zero until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pawn : MonoBehaviour
{
	public static float baseNormalSpeed = 6f;
	/// <summary>
	/// Step size per second for MoveTowards on speed. At a 0.02 s fixed step that is 23.52 per
	/// step, so speed reaches its target almost at once.
	/// </summary>
	public static float acceleration = 1176f;
	/// <summary>
	/// Steering limit in degrees; direction is clamped to ±maxAngle near the end of each
	/// FixedUpdate.
	/// </summary>
	public static int maxAngle = 60;
	/// <summary>
	/// Fraction of velocity removed per second. At a 0.02 s step it removes 1.52 × 0.02 = 3.04% of
	/// the velocity each step.
	/// </summary>
	public static float drag = 1.52f;

	/// <summary>
	/// Turns speed into force in GetForceSpeed; the distance bonus is added on top of it.
	/// </summary>
	public static float speedMultiplier = 6f;

	/// <summary>
	/// GetForceSpeed ramps this bonus in from 0 over Var.levelCompleteDistance, measured from
	/// boostCancelDistance.
	/// </summary>
	public static float distanceBoostMax = 2.5f; // max of 2.5


	/// <summary>
	/// Scaled by Var.GetSpeedMultiplier(Var.speedLevel) into fastSpeed in both StartMoving and
	/// Jump.
	/// </summary>
	public float baseFastSpeed = 7f;

	/// <summary>
	/// When set, most of FixedUpdate is skipped, CheapMode pins the body each step, Crash ignores
	/// the pawn and the contents object is hidden.
	/// </summary>
	public bool cheapMode = false;
	/// <summary>
	/// Lower is better, and 1 is the leader. SetPosition compares the old and new values to count
	/// overtakes and move the crown.
	/// </summary>
	public int racePosition;

	/// <summary>
	/// z position that the distance bonus is measured from. For the player it is set at Start and
	/// again on every hard trackSide hit, which resets the bonus to zero.
	/// </summary>
	internal float boostCancelDistance = 0;
	/// <summary>
	/// Both stay zero until StartMoving, so before that goalSpeed is 0 and the pawn gets no drive.
	/// </summary>
	internal float normalSpeed, fastSpeed;
	/// <summary>
	/// speed is moved toward a goal each step. perfectBoost is added as a flat amount on top of the
	/// scaled force.
	/// </summary>
	internal float speed, perfectBoost;
	/// <summary>
	/// Steering angle in degrees. It sets the visual yaw and the heading of the drive force, and it
	/// is forced to 0 while canMove is false.
	/// </summary>
	internal float direction;

	internal bool accelerating;
	public bool inAir;
	internal bool grounded;

	internal double distance;
	/// <summary>
	/// ResetFlipCount keeps the last non-zero flipCount in preCrashFlipCount before clearing it.
	/// </summary>
	internal int flipCount, preCrashFlipCount;

	internal bool reviving;

	internal Rigidbody rb;
	internal CapsuleCollider capsuleCollider;

	/// <summary>
	/// Probe points copied from the skin in SetSkin. Short rays from them set backGrounded and
	/// frontGrounded.
	/// </summary>
	public Transform front, back;

	// graphics
	[Header("Graphics")]
	public Transform infoPoint;
	public float infoPointHeight = 1.6f;

	public Transform pivot, contents, graphicsHolder, localParticleSpace;

	/// <summary>
	/// Multiplies the emission rates of the back and front wave particles.
	/// </summary>
	public float particleAmount = 1f;

	public MeshRenderer shadow;

	public ParticleSystem sinkingParticles, backWaveParticles;
	public ParticleSystem[] boostParticles;

	public ParticleSystem[] specialBoostParticles;

	public FrontWaveEffect frontWaveParticlesPrefab;

	public GameEffect smallSplashPrefab, perfectSplashPrefab, bigSplashPrefab, unsinkParticlesPrefab;

	public Animator crown;

	internal ShipSkin currentSkin;

	// audio
	[Header("Audio")]
	public GameSound waterSource;

	/// <summary>
	/// Eased toward the skin's yOffset on the water and toward 0 in the air, then applied along the
	/// body's up axis.
	/// </summary>
	internal float yOffset;

	/// <summary>
	/// A damped spring offset for the graphics. Collisions kick bobSpeed, and FixedUpdate pulls bob
	/// back to zero.
	/// </summary>
	internal Vector3 bob, bobSpeed;
	internal FrontWaveEffect frontWaveParticles;
	internal bool frontGrounded, backGrounded, firstLanded;

	internal float roll, pitch, yaw;

	/// <summary>
	/// canFlip is set when a jump or ramp bump is strong enough. While it is false and the pawn has
	/// not crashed, an airborne body is eased back to level.
	/// </summary>
	internal bool canStartRot = true, canMove = true, canBob = true, canFlip;

	internal CrashType crashType;

	/// <summary>
	/// Generic slows the body and lets it tumble; Sinking holds it at the water and plays sinking
	/// particles.
	/// </summary>
	public enum CrashType
	{
		None,
		Generic,
		Sinking
	}

	public enum SpecificCrashType
	{
		None,
		SolidCrash,
		ObstacleCrash,
		Sinking
	}

	internal bool crashed;

	internal float Xdamp;
	/// <summary>
	/// Cleared by both Crash and Landing.
	/// </summary>
	internal bool rampJump;

	/// <summary>
	/// groundHeight is the y of the last downward ray hit, or 0 when the pawn is off the track and
	/// below its radius.
	/// </summary>
	internal float groundHeight, enginePitchMinimum = 1, enginePitchIncrease = 0.75f;
	internal Vector3 groundNormal;
	internal JumpRamp currentJumpRamp;
	/// <summary>
	/// Upward velocity cap applied each step while airborne and not crashed.
	/// </summary>
	internal float maxJumpSpeed = 16;

	public virtual void Awake()
	{
		capsuleCollider = GetComponent<CapsuleCollider>();
		rb = GetComponent<Rigidbody>();

		distance = 0;
	}

	/// <summary>
	/// Registers with The.gameLogic.pawns, and OnDestroy removes it. The player's distance bonus
	/// starts counting from its spawn z.
	/// </summary>
	public virtual void Start()
	{
		The.gameLogic.pawns.Add(this);

		if (this == The.player)
		{
			boostCancelDistance = transform.position.z;
		}
	}

	protected virtual void FixedUpdate()
	{
		if (!cheapMode)
		{
			// The ray starts 1000 above and is 2000 long, so it finds the first solid surface down
			// to 1000 below the pawn.
			if (Physics.Raycast(transform.position + new Vector3(0, 1000, 0), Vector3.down, out RaycastHit hit, 2000, The.gameLogic.solidLayers))
			{
				bool waterTile = false;
				TrackScript trackScript = hit.collider.GetComponent<TrackScript>();
				if (trackScript && trackScript.isWater)
				{
					waterTile = true;
				}

				groundHeight = hit.point.y;
				groundNormal = hit.normal;

				// check current ground
				if (crashType != CrashType.Sinking && transform.position.y < (groundHeight + capsuleCollider.radius))
				{
					if (waterTile)
					{
						if (crashed && crashType != CrashType.Sinking)
						{
							Crash(CrashType.Sinking, true);
						}

						// Holds the body exactly one radius above the water. Only a fall faster
						// than 10 has its vertical speed cut; slower descents keep it.
						transform.position = hit.point + new Vector3(0, capsuleCollider.radius, 0);
						if (rb.velocity.y < -10)
						{
							rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
						}
					}
				}
			}
			else
			{
				// safety net, if you somehow go outside the track, we place the player back on the ground
				if (transform.position.y < capsuleCollider.radius)
				{
					// Off the track, ground is treated as y = 0. A sinking pawn is not lifted, so
					// it can keep going down.
					groundHeight = 0;
					if (crashType != CrashType.Sinking)
					{
						transform.position = new Vector3(transform.position.x, capsuleCollider.radius, transform.position.z);
						rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
					}
				}
			}


			// detect if we should be "in the air"
			if (transform.position.y > (groundHeight + capsuleCollider.height) && !inAir)
			{
				inAir = true;

				if (!crashed)
				{
					if (rb.velocity.y > 0.2f) // at times, jump, when we use a ramp, with do a bounce up/down
					{
						Jump();
					}
				}
			}


			// rotate to match ramp
			if (currentJumpRamp)
			{
				rb.angularVelocity = Vector3.zero;
				// On a ramp, only the ramp's pitch is kept. The body eases toward it at 10 × dt,
				// about 20% per 0.02 s step.
				Quaternion newRot = Quaternion.Euler(currentJumpRamp.direction.rotation.eulerAngles.x, 0, 0);
				rb.rotation = Quaternion.Lerp(rb.rotation, newRot, 10f * Time.fixedDeltaTime);
			}
			else if (!canFlip && !crashed)
			{
				if (!frontGrounded || !backGrounded)
				{
					if (!currentJumpRamp)
					{
						rb.angularVelocity = Vector3.zero;
						Quaternion newRot = Quaternion.identity;
						rb.rotation = Quaternion.Lerp(rb.rotation, newRot, 10f * Time.fixedDeltaTime);
					}
				}
			}

			// disable thruster sound when the player is in the air, gets bashed by another player, for example... this is just a nice polish, and isn't super important
			if (waterSource != null && waterSource.source)
			{
				waterSource.source.enabled = !inAir && The.gameLogic.gameState != GameState.GameOver && The.gameLogic.gameState != GameState.GameOverCoinsCollected;
			}

			// back + front small water particles
			float rayDistance = 1.0f;
			// Requiring transform.up.y > 0 means an upside-down body never counts as grounded.
			backGrounded = Physics.Raycast(back.position, -transform.up, out RaycastHit hitInfo, rayDistance, The.gameLogic.groundLayers) && transform.up.y > 0;

			if (backGrounded && !currentJumpRamp)
			{
				// GetComponent gives null for non-ramp surfaces, so currentJumpRamp is set only
				// when the probe touches a ramp.
				currentJumpRamp = hitInfo.collider.gameObject.GetComponent<JumpRamp>();
			}

			if (backWaveParticles != null && backGrounded && accelerating)
			{
				// Back waves play only while accelerating, on the water layer and ahead of the
				// camera in z.
				if (transform.position.z > The.gameCamera.transform.position.z && hitInfo.collider && The.gameLogic.waterLayer.Contains(hitInfo.collider.gameObject.layer))
				{
					if (!backWaveParticles.isPlaying)
					{
						backWaveParticles.Play();
					}
					else
					{
						var emission = backWaveParticles.emission;
						// The rate changes only once the system is playing. For example, vz 20
						// with particleAmount 1 gives 200 per second.
						ParticleSystem.MinMaxCurve rate = rb.velocity.z * 10f * particleAmount;
						emission.rateOverTime = rate;
					}
				}
				else
				{
					if (backWaveParticles.isPlaying)
					{
						backWaveParticles.Stop();
					}
				}
			}
			else
			{
				if (backWaveParticles.isPlaying)
				{
					backWaveParticles.Stop();
				}
			}

			frontGrounded = Physics.Raycast(front.position, -transform.up, out hitInfo, rayDistance, The.gameLogic.groundLayers) && transform.up.y > 0;

			if (frontGrounded && !currentJumpRamp)
			{
				currentJumpRamp = hitInfo.collider.gameObject.GetComponent<JumpRamp>();
			}

			if (frontWaveParticlesPrefab != null && frontGrounded && hitInfo.collider && The.gameLogic.waterLayer.Contains(hitInfo.collider.gameObject.layer))
			{
				if (!frontWaveParticles)
				{
					// Created the first time the front touches water. It is parented to pivot and
					// moved to the skin's front markers.
					frontWaveParticles = Instantiate(frontWaveParticlesPrefab, transform);
					frontWaveParticles.transform.SetParent(pivot);

					frontWaveParticles.transform.localPosition = Vector3.zero;
					frontWaveParticles.transform.localRotation = Quaternion.identity;

					frontWaveParticles.SetParticleColor(The.generateTrack.particleGradient);

					if (currentSkin.frontLeft)
					{
						frontWaveParticles.leftParticles.transform.localPosition = currentSkin.frontLeft.localPosition;
					}
					if (currentSkin.frontRight)
					{
						frontWaveParticles.rightParticles.transform.localPosition = currentSkin.frontRight.localPosition;
					}

					frontWaveParticles.middleParticles.transform.localScale = currentSkin.front.localScale;
				}
				else
				{
					foreach (var particleSystem in frontWaveParticles.particleSystems)
					{
						{
							if (!particleSystem.isPlaying)
							{
								particleSystem.Play();
							}
							else
							{
								var emission = particleSystem.emission;
								var horizontalVelocity = new Vector2(rb.velocity.x, rb.velocity.z).magnitude;

								if (horizontalVelocity > 3f)
								{
									// The rate grows from 0 at speed 3 up to 32 × particleAmount
									// at fastSpeed. If fastSpeed were 13, a speed of 8 would give
									// 0.5 and 16 per second.
									var lerp = Mathf.InverseLerp(3, fastSpeed, horizontalVelocity);
									emission.rateOverTime = Mathf.Lerp(0, 32f * particleAmount, lerp);
								}
								else
								{
									emission.rateOverTime = 0;
								}
							}
						}
					}
				}
			}
			else if (frontWaveParticles)
			{
				foreach (var particleSystem in frontWaveParticles.particleSystems)
				{
					{
						if (particleSystem.isPlaying)
						{
							particleSystem.Stop();
						}
					}
				}

				// Emission stops and the object detaches, but it is destroyed after 2 s so
				// particles already emitted can fade. The next water contact creates a new one.
				Destroy(frontWaveParticles.gameObject, 2f);

				frontWaveParticles.transform.SetParent(null);
				frontWaveParticles = null;
			}

			// apply crash physics if we have crashed
			if (crashed)
			{
				switch (crashType)
				{
					case CrashType.None:
						break;
					case CrashType.Generic:
						// Removes twice the velocity per second (4% per 0.02 s step). A downward y
						// is left alone so the wreck keeps falling.
						Vector3 stopForce = rb.velocity;
						if (rb.velocity.y < 0)
						{
							stopForce.y = 0;
						}
						rb.velocity -= stopForce * 2 * Time.fixedDeltaTime;
						break;
					case CrashType.Sinking:
						if (transform.position.y > groundHeight + (capsuleCollider.height * 0.5f))
						{
							transform.position = new Vector3(transform.position.x, (capsuleCollider.height * 0.5f), transform.position.z);
						}

						if (sinkingParticles)
						{
							sinkingParticles.transform.rotation = Quaternion.identity;
							sinkingParticles.transform.position = new Vector3(transform.position.x, -0.25f, transform.position.z);

							if (!sinkingParticles.isPlaying)
							{
								sinkingParticles.Play();
							}
							else
							{
								var emission = sinkingParticles.emission;
								{
									// More particles the higher the body sits in the band from
									// groundHeight − 1 to groundHeight + radius. With ground 0,
									// radius 0.5 and y −0.25, this gives 0.5, so 50 per second.
									emission.rateOverTime = Mathf.InverseLerp(groundHeight - 1f, groundHeight + capsuleCollider.radius, transform.position.y) * 100;
								}
							}
						}
						break;
				}

				yaw = Mathf.Lerp(yaw, 0, 4f * Time.fixedDeltaTime);
				roll = Mathf.Lerp(roll, 0, 4f * Time.fixedDeltaTime);
			}
			else
			{
				if (!canMove)
				{
					direction = 0f;
				}

				// Rotate ship
				yaw = Mathf.Lerp(yaw, direction, 20 * Time.fixedDeltaTime);

				// Rotate slightly to the side depending on velocity
				if (!inAir && backGrounded && frontGrounded)
				{
					Vector3 localPhysicalVelocity = graphicsHolder.InverseTransformDirection(rb.velocity);
					// Leans by twice the sideways speed in the graphics frame, clamped to ±45. For
					// example, 10 sideways gives a 20° roll.
					roll = Mathf.Lerp(roll, Mathf.Clamp(localPhysicalVelocity.x * 2f, -45f, 45f), 10f * Time.fixedDeltaTime);
				}
				else
				{
					roll = Mathf.Lerp(roll, 0, 4f * Time.fixedDeltaTime);
					// Losing either probe contact while not crashed drops the ramp, so ramp
					// alignment and ramp pitch stop.
					currentJumpRamp = null;
				}
			}

			// Bob object based on collisions
			float damp = 7;

			if (inAir)
			{
				damp = 10;
			}
			else if (crashed)
			{
				damp = 30;
			}

			if (canBob)
			{
				// A semi-implicit Euler spring with stiffness 100 and damping damp. It is stiffest
				// when crashed (30) and loosest on the ground (7).
				bobSpeed += -bob * 100 * Time.fixedDeltaTime;
				bobSpeed -= bobSpeed * damp * Time.fixedDeltaTime;
				bob += bobSpeed * Time.fixedDeltaTime;

				if (inAir)
				{
					// In FixedUpdate, Unity gives Time.deltaTime the fixed step value.
					yOffset = Mathf.Lerp(yOffset, 0, 10 * Time.deltaTime);
				}
				else
				{
					yOffset = Mathf.Lerp(yOffset, currentSkin.yOffset, 10 * Time.deltaTime);
				}

				// Graphics follow the body plus the bob scaled by the skin's bobFactor and the
				// yOffset along the body's up axis.
				graphicsHolder.position = transform.position + (bob * currentSkin.bobFactor) + (transform.rotation * new Vector3(0, yOffset, 0));

				graphicsHolder.localEulerAngles = new Vector3(0, yaw, roll);
			}

			// Front-wave particles are parented to pivot, so they follow the visual yaw and roll.
			pivot.rotation = graphicsHolder.rotation;
			// Yaw above has already used the unclamped value this step; the drive force below uses
			// the clamped one.
			direction = Mathf.Clamp(direction, -maxAngle, maxAngle);

			// The info point is used for following objects while in a race
			infoPoint.position = transform.position + new Vector3(0, infoPointHeight, 0);
			infoPoint.rotation = Quaternion.identity;
		}


		// Animator
		if (!crashed)
		{
			if (currentSkin && !cheapMode)
			{
				currentSkin.animator.SetBool("Grounded", !inAir && !crashed);
				currentSkin.animator.SetFloat("Speed", rb.velocity.z * 0.1f);
				currentSkin.animator.SetBool("Driving", accelerating);
			}

			// freeze in the air, in case of pointy ships
			if (inAir)
			{
				grounded = false;
				// Only upward speed is capped; falling speed is left unchanged.
				rb.velocity = new Vector3(rb.velocity.x, Mathf.Min(rb.velocity.y, maxJumpSpeed), rb.velocity.z);
			}

			// Accelerate based if we are driving fast or normal
			float goalSpeed = normalSpeed;

			if (accelerating)
			{
				currentSkin.AddFanSpeed(1000);
				goalSpeed = fastSpeed;
			}

			// After a game over that is not a crash, the target drops to 0 so pawns coast to a
			// stop.
			if (The.gameLogic.gameState == GameState.GameOver && The.gameLogic.gameOverType != GameOverType.Crash)
			{
				goalSpeed = 0;
			}

			// Lerp to the normal speed or the fast speed according to if we are in air / driving
			speed = Mathf.MoveTowards(speed, goalSpeed, Time.fixedDeltaTime * acceleration);
		}

		// don't move if we are in the air, unless we are the player
		if (!inAir || this == The.player || cheapMode)
		{
			// Apply Physics force on X/Z and direction
			if (canMove && !crashed)
			{
				if (inAir || backGrounded || cheapMode)
				{
					float verticalAngle = 0f;
					if (currentJumpRamp)
					{
						verticalAngle = transform.eulerAngles.x;
					}

					// Forward force turned by the steering angle, and pitched by the body's x
					// angle only while on a ramp.
					Vector3 finalVector = Quaternion.Euler(verticalAngle, direction, 0) * (new Vector3(0, 0, GetForceSpeed()));

					// Drag always applies on the ground; in the air it applies only while
					// accelerating.
					if (!inAir || accelerating)
					{
						rb.velocity -= rb.velocity * drag * Time.fixedDeltaTime;
					}

					// slow down movement on X/Z when player in the air
					if (The.player && inAir && !accelerating)
					{
						// The condition tests only that a player exists. Only the vertical
						// component is reduced here.
						rb.velocity -= new Vector3(0, rb.velocity.y * drag * Time.fixedDeltaTime, 0);
					}

					// Uses the default ForceMode.Force, scaled again by the step length.
					rb.AddForce(finalVector * Time.fixedDeltaTime);
				}
			}
		}
		if (cheapMode)
		{
			// Runs last, so it overrides any vertical or sideways velocity set above.
			CheapMode();
		}
	}

	/// <summary>
	/// Shows a shadow only for airborne, non-cheap, non-sinking pawns ahead of the camera. It sits
	/// 0.3 above groundHeight and faces into the ground normal.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (shadow)
		{
			// Reset shadow
			if (inAir && transform.position.z > The.gameCamera.transform.position.z && !cheapMode && crashType != CrashType.Sinking)
			{
				if (!shadow.gameObject.activeSelf)
				{
					shadow.gameObject.SetActive(true);
				}
			}
			else
			{
				if (shadow.gameObject.activeSelf)
				{
					shadow.gameObject.SetActive(false);
				}
			}

			if (shadow.gameObject.activeInHierarchy)
			{
				shadow.transform.position = new Vector3(transform.position.x, groundHeight + 0.3f, transform.position.z);
				shadow.transform.rotation = Quaternion.LookRotation(-groundNormal, Vector3.up);
			}
		}
	}

	internal void CheapMode()
	{
		transform.position = new Vector3(transform.position.x, capsuleCollider.radius, transform.position.z);
		// Keeps only forward velocity; x and y are zeroed every step.
		rb.velocity = new Vector3(0, 0, rb.velocity.z);
	}

	/// <summary>
	/// Calling this twice has no extra effect. Hiding contents removes the visuals, while the body
	/// keeps moving through CheapMode.
	/// </summary>
	public void EnableCheapMode()
	{
		if (cheapMode)
		{
			return;
		}

		cheapMode = true;
		contents.gameObject.SetActive(false);
	}

	public void DisableCheapMode()
	{
		if (!cheapMode)
		{
			return;
		}

		cheapMode = false;
		contents.gameObject.SetActive(true);
	}

	private float GetForceSpeed()
	{
		// Progress past boostCancelDistance, clamped to 0–1. If levelCompleteDistance were 1000
		// and the pawn were 500 ahead, percent would be 0.5, the bonus 1.25, and speed 6 would
		// give 6 × 7.25 = 43.5 plus perfectBoost.
		var percent = Mathf.Clamp01((transform.position.z - boostCancelDistance) / (float)Var.levelCompleteDistance);
		var bonusSpeed = Mathf.Lerp(0, distanceBoostMax, percent);
		return speed * (speedMultiplier + bonusSpeed) + perfectBoost;
	}

	private void CollideWithTrackSide()
	{
		if (inAir)
		{
			return;
		}

		// Snaps x to the track edge on the side of the current x.
		float trackSide = Var.trackWidth * 0.5f;
		Vector3 position = transform.position;
		Vector3 vel = rb.velocity;
		float side = Mathf.Sign(transform.position.x);

		if (inAir)
		{
			position.x = trackSide * side;
			vel.x = 0;
		}
		else
		{
			position.x = trackSide * side;

			// Only outward motion is changed: steering toward that wall is zeroed and vx is
			// reversed at 20%, so vx 5 becomes −1.
			if ((side < 0 && rb.velocity.x < 0) || (side > 0 && rb.velocity.x > 0))
			{
				if ((direction < 0 && side < 0) || (direction > 0 && side > 0))
				{
					direction = 0;
				}

				vel.x = vel.x * -0.2f;
			}
		}

		transform.position = position;
		rb.velocity = vel;
	}

	/// <summary>
	/// Sets the speed targets and loads the water clip muted. FixedUpdate then enables the clip
	/// while the pawn is grounded.
	/// </summary>
	public virtual void StartMoving()
	{
		normalSpeed = baseNormalSpeed;
		fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);

		if (waterSource != null && waterSource.source)
		{
			waterSource.source.enabled = false;
			waterSource.source.clip = The.sound.waterSound;
		}
	}

	internal void DetectCeiling()
	{
		int rc = 5;
		// Spans the straight part of the capsule along local z, from −rayDistance to +rayDistance.
		float rayDistance = capsuleCollider.height * 0.5f - capsuleCollider.radius;
		Vector3 rayPos = transform.position + (transform.rotation * new Vector3(0, 0, -rayDistance));
		Vector3 rayPosEnd = transform.position + (transform.rotation * new Vector3(0, 0, rayDistance));

		for (int i = 0; i < rc; i++)
		{
			// With rc 5, t runs 1, 0.8, 0.6, 0.4, 0.2: the front end is tested first and the rear
			// end is not sampled.
			float t = (rc - i) / (float)rc;

			Vector3 pos = Vector3.Lerp(rayPos, rayPosEnd, t);

			// Rays go along the body's up axis, just past the radius. The first hit decides the
			// crash type and ends the loop.
			if (Physics.Raycast(pos, transform.up, out RaycastHit hit, capsuleCollider.radius + 0.1f, The.gameLogic.solidLayers))
			{
				var trackPiece = GetTrackPiece(hit.collider.gameObject);
				if (trackPiece && trackPiece.isWater && hit.collider.gameObject != this.gameObject)
				{
					Crash(CrashType.Sinking);
				}
				else
				{
					Crash(CrashType.Generic);
				}

				break;
			}
		}
	}

	/// <summary>
	/// A TrackPieceCollider leads to its owner; without one, the object's own TrackScript is used.
	/// An ownerless TrackPieceCollider gives null.
	/// </summary>
	internal TrackScript GetTrackPiece(GameObject obj)
	{
		TrackPieceCollider trackPieceCollider = obj.GetComponent<TrackPieceCollider>();

		TrackScript trackScript = null;

		if (!trackPieceCollider)
		{
			trackScript = obj.GetComponent<TrackScript>();
		}
		else if (trackPieceCollider.owner)
		{
			trackScript = trackPieceCollider.owner;
		}

		return trackScript;
	}

	public virtual void Crash(CrashType targetType, bool modifyCrashType = false)
	{
		// A second crash is ignored unless modifyCrashType asks for a different type. For example,
		// Generic followed by Crash(Sinking, true) goes through, and cheap-mode pawns never crash.
		if ((!modifyCrashType && crashed) || (modifyCrashType && targetType == crashType) || cheapMode)
		{
			return;
		}

		rampJump = false;
		crashed = true;
		crashType = targetType;

		GameSound newSource = null;

		if (racePosition == 1 && Var.tutorialCompleted)
		{
			// The leader drops the crown on crashing.
			DisableCrown();
		}

		switch (crashType)
		{
			case CrashType.None:
				break;
			case CrashType.Generic:

				rb.maxAngularVelocity = 15;
				rb.angularDrag = 0.1f;

				// The integer Range overload excludes its maximum, so the spin is 10–14 rad/s in a
				// random direction, under a 15 rad/s cap.
				rb.angularVelocity = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(10, 15);

				newSource = Audio.PlayClipAt(The.sound.crashSounds, transform.position, 1, 1);
				if (newSource != null)
				{
					newSource.source.minDistance = 7f;
				}
				EnableCrashedPhysics();
				Instantiate(The.generateTrack.explosionPrefab, transform.position, Quaternion.identity);

				break;
			case CrashType.Sinking:
				EnableCrashedPhysics();
				shadow.gameObject.SetActive(false);

				// The splash is placed on the water surface at groundHeight, turned to the
				// steering angle, and parented so it travels with the wreck.
				var splashEffect = Instantiate(bigSplashPrefab, new Vector3(transform.position.x, groundHeight, transform.position.z), Quaternion.Euler(0, direction, 0));
				splashEffect.transform.SetParent(transform);

				splashEffect.SetParticleColor(The.generateTrack.particleGradient);

				Audio.PlayClipAt(The.sound.touchWaterSounds, transform.position, 1, 1);

				newSource = Audio.PlayClipAt(The.sound.drownSounds, transform.position, 1, 1);
				if (newSource != null)
				{
					newSource.source.minDistance = 5f;
				}

				// Heavy drag and a 70% velocity cut make the sinking body settle quickly.
				rb.angularDrag = 4;
				rb.drag = 10;
				rb.velocity *= 0.3f;

				break;
		}

		// Runs for every crash type, so a wrecked body no longer collides with any water mesh and
		// can drop through.
		IgnoreWaterCollisions();
	}


	internal void IgnoreWaterCollisions()
	{
		var colliders = transform.GetComponentsInChildren<Collider>();

		// Each pair of water piece and child collider is ignored, so the cost is water pieces ×
		// child colliders.
		foreach (var waterPiece in The.generateTrack.waterPieces)
		{
			foreach (Collider col in colliders)
			{
				Physics.IgnoreCollision(waterPiece.meshCollider, col);
			}
		}
	}

	internal void EnableCrashedPhysics()
	{
		// Frees every axis so the wreck can tumble. If the skin has its own colliders, they
		// replace the capsule and the mass properties are recomputed for the new shape.
		rb.constraints = RigidbodyConstraints.None;

		if (currentSkin.colliderHolder)
		{
			capsuleCollider.enabled = false;
			currentSkin.colliderHolder.SetActive(true);

			rb.ResetCenterOfMass();
			rb.ResetInertiaTensor();
		}
	}

	public virtual void Jump()
	{
		ResetFlipCount();

		// Only a jump rising faster than 3 allows flipping; a weaker one stops any spin.
		if (rb.velocity.y > 3f)
		{
			canFlip = true;
		}
		else
		{
			canFlip = false;
			rb.angularVelocity = Vector3.zero;
		}

		fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);
	}

	/// <summary>
	/// The first skin whose name matches is used. With no match, the current skin stays.
	/// </summary>
	internal void SetSkin(string newSkinName)
	{
		foreach (var skin in The.gameLogic.shipSkins)
		{
			if (skin.name == newSkinName)
			{
				SetSkin(skin);
				break;
			}
		}
	}

	internal void SetSkin(ShipSkin newSkin)
	{
		if (newSkin == null)
		{
			return;
		}

		// The old skin instance is destroyed before the new one is made under graphicsHolder.
		if (currentSkin)
		{
			Destroy(currentSkin.gameObject);
		}

		currentSkin = Instantiate(newSkin, graphicsHolder);
		currentSkin.transform.localPosition = Vector3.zero;
		currentSkin.transform.localRotation = Quaternion.identity;
		currentSkin.transform.localScale = Vector3.one;

		currentSkin.gameObject.name = newSkin.name;

		// The skin's crash colliders stay off until EnableCrashedPhysics.
		currentSkin.colliderHolder.SetActive(false);

		front.localPosition = currentSkin.front.localPosition;
		back.localPosition = currentSkin.back.localPosition;

		backWaveParticles.transform.localScale = currentSkin.back.localScale;

		if (currentSkin.localParticles.Length > 0)
		{
			foreach (var ps in currentSkin.localParticles)
			{
				var mainModule = ps.main;
				// Local particles simulate in the pawn's space, so they move with it.
				mainModule.customSimulationSpace = transform;
			}
		}

		// Passing true includes inactive children, so hidden effects are recoloured as well.
		var things = transform.GetComponentsInChildren<GameEffect>(true);
		foreach (var gameEffect in things)
		{
			gameEffect.SetParticleColor(The.generateTrack.particleGradient);
		}

		var main = this.backWaveParticles.main;
		main.startColor = The.generateTrack.particleGradient;
	}

	public virtual void Landing()
	{
		inAir = false;
		if (rampJump)
		{
			rampJump = false;
		}
	}

	void OnDestroy()
	{
		if (Application.isPlaying)
		{
			// Cancels pending tweens, such as the crown's delayed hide, before the object goes
			// away.
			LeanTween.cancel(gameObject);

			if (The.gameLogic)
			{
				The.gameLogic.pawns.Remove(this);
			}
		}
	}

	public void SetPosition(int newPos)
	{
		var oldPos = racePosition;
		racePosition = newPos;

		// A smaller number means the player moved up, so 3 → 2 counts one overtake.
		if (racePosition < oldPos && this == The.player)
		{
			Var.overtakes++;
			Var.overtakesTotal++;
		}

		// The crown changes only during Gameplay, and gaining it also needs the tutorial
		// completed.
		if (The.gameLogic.gameState == GameState.Gameplay)
		{
			if (racePosition != 1 && oldPos == 1)
			{
				DisableCrown();
			}

			if (racePosition == 1 && oldPos != 1 && Var.tutorialCompleted)
			{
				EnableCrown();
			}
		}
	}

	public virtual void EnableCrown()
	{
		if (crown.gameObject.activeSelf)
		{
			return;
		}

		crown.gameObject.SetActive(true);
		crown.SetTrigger("Enable");
	}

	public virtual void DisableCrown()
	{
		if (!crown.gameObject.activeSelf)
		{
			return;
		}

		// The trigger plays first, and the object is hidden 0.25 s later so the animation can run.
		crown.SetTrigger("Disable");

		LeanTween.delayedCall(gameObject, 0.25f, () =>
		{
			crown.gameObject.SetActive(false);
		});
	}

	public virtual void ResetPlayer(float dist = 0f)
	{
	}

	internal void ResetFlipCount()
	{
		if (flipCount != 0)
		{
			preCrashFlipCount = flipCount;
		}
		flipCount = 0;
	}

	private void PlayOtherImpactSound(float minPower, float maxPower, float magnitude)
	{
		// Arguments are reversed, so soft hits give high values: 1 at 5 or below and 0 at maxPower
		// or above. With maxPower 60 and magnitude 32.5 this is 0.5, which with five clips picks
		// index 2.
		var lerp = Mathf.InverseLerp(maxPower, 5, magnitude);

		var sound = Audio.PlayClipAt(The.sound.impactOtherSounds[Mathf.RoundToInt(Mathf.Lerp(0, The.sound.impactOtherSounds.Length - 1, lerp))], transform.position, 1, 1, true);

		if (sound)
		{
			sound.source.minDistance = 5;
		}

		if (this == The.player)
		{
			// Vibration strength is 0 or 1, and 2 only when lerp is exactly 1.
			int strength = Mathf.FloorToInt(Mathf.Lerp(0, 2, lerp));
			Vibration.Impact(strength);
		}
	}

	private void OnCollisionEnter(Collision collision)
	{
		float magnitude = collision.relativeVelocity.magnitude;
		if (canMove && collision.collider.tag == "Obstacle" && magnitude > 3)
		{
			PlayOtherImpactSound(5f, 60f, magnitude);
			// The default push is backward and to the left. A pawn on the left half is pushed
			// right instead, so the push points back toward the centre unless the obstacle sets a
			// direction.
			Vector3 force = Vector3.Normalize(new Vector3(0, 0, -3) + new Vector3(-3, 0, 0));
			if (transform.position.x < 0)
			{
				force = Vector3.Normalize(new Vector3(0, 0, -3) + new Vector3(3, 0, 0));
			}
			if (collision.transform.parent.GetComponent<Obstacle>() && collision.transform.parent.GetComponent<Obstacle>().dir != Obstacle.pushDir.defaultDir)
			{
				if (collision.transform.parent.GetComponent<Obstacle>().dir == Obstacle.pushDir.left)
				{
					force = Vector3.Normalize(new Vector3(0, 0, -3) + new Vector3(-3, 0, 0));
				}
				else
				{
					force = Vector3.Normalize(new Vector3(0, 0, -3) + new Vector3(3, 0, 0));
				}
			}
			// The push grows with the impact speed between 12 and 25; e.g. a speed of 40 gives 25
			// and a speed of 10 gives 12.
			var power = Mathf.Clamp(magnitude, 12, 25);
			// Velocity is cleared first so the push alone sets the rebound.
			rb.velocity = Vector3.zero;
			rb.AddForce(force * 2.25f * power);

			if (this == The.player)
			{
				Vibration.Impact(1);
			}
		}
		TrackScript trackScript = GetTrackPiece(collision.collider.gameObject);
		Pawn thingPawn = collision.collider.GetComponent<Pawn>();
		
		// A player hitting a trackTop surface that is not water crashes.
		if(this == The.player && collision.collider.tag == "trackTop" && !crashed)
        {		
       		 if (!trackScript || !trackScript.isWater)
       		 {
           		 Crash(CrashType.Generic);
        	 }
		}

		if (magnitude > 5)
		{
			if (thingPawn || collision.collider.tag == "trackSide")
			{
				float cap = 30f;
				if (collision.collider.tag == "trackSide")
				{
					if (this == The.player)
					{
						// A hard side hit restarts the player's distance bonus. Velocity is
						// quartered and a small push sends the pawn back toward the centre.
						boostCancelDistance = transform.position.z;
					}
					cap = 60f;
					rb.velocity *= 0.25f;
					if (transform.position.x < 0)
					{
						rb.AddForce(new Vector3(30, 0, 0));
					}
					else
					{
						rb.AddForce(new Vector3(-30, 0, 0));
					}
				}
				PlayOtherImpactSound(5f, cap, magnitude);
			}
		}

		if (!crashed)
		{
			currentJumpRamp = collision.collider.GetComponent<JumpRamp>();

			if (inAir)
			{
				// Only track pieces and ramps end an air phase; bumping another pawn in the air
				// does not.
				if (trackScript || currentJumpRamp)
				{
					inAir = false;
					Landing();
				}

				if (thingPawn && this == The.player)
				{
					Var.timesBumpedOppenent++;
					Var.timesBumpedOppenentTotal++;
				}
			}

			// bump on ramp, for extra air time
			if (!inAir)
			{
				if (currentJumpRamp)
				{
					// A ramp bump applies only before the pawn passes 1 unit beyond the ramp's
					// origin. It returns early, so the splash, bob kick and flip reset below are
					// skipped.
					if (transform.position.z < currentJumpRamp.transform.position.z + 1)
					{
						canFlip = true;
						Vector3 normDir = currentJumpRamp.direction.rotation * Vector3.forward;
						rb.velocity += normDir * 10f * Time.fixedDeltaTime;
						rb.position += normDir * 5f * Time.fixedDeltaTime;

						currentJumpRamp.Use(this);
						return;
					}
				}

				// The first contact after leaving the ground plays a sound and kicks the bob, with
				// the z part cut to 20%.
				if (!grounded)
				{
					grounded = true;
					if (magnitude > 0.5f)
					{
						var newSource = Audio.PlayClipAt(The.sound.touchWaterSounds[UnityEngine.Random.Range(0, The.sound.touchWaterSounds.Length)], transform.position, 1, 1, true);
						if (newSource && newSource.source)
						{
							newSource.source.maxDistance = 10f;
						}
					}

					bobSpeed -= collision.relativeVelocity * 0.4f;
					bobSpeed.z *= 0.2f;
				}

				if (magnitude > 0.5f)
				{
					if (smallSplashPrefab)
					{
						foreach (ContactPoint contact in collision.contacts)
						{
							// One splash is spawned per contact point, each facing along its
							// contact normal.
							var effect = Instantiate(smallSplashPrefab, contact.point, Quaternion.LookRotation(contact.normal));
							effect.SetParticleColor(The.generateTrack.particleGradient);
						}
					}
				}
			}

			ResetFlipCount();
		}
		else if (trackScript && trackScript.isWater)
		{
			if (crashType != CrashType.Sinking)
			{
				Crash(CrashType.Sinking, true);
			}
		}
		else if (magnitude > 2)
		{
			// Softer hits pick higher indices: 2 gives 1 and 30 gives 0, so 16 gives 0.5.
			var lerp = Mathf.InverseLerp(30, 2, magnitude);

			var sound = Audio.PlayClipAt(The.sound.impactSounds[Mathf.RoundToInt(Mathf.Lerp(0, The.sound.impactSounds.Length - 1, lerp))], transform.position, 1, 1, true);

			if (sound != null)
			{
				sound.source.minDistance = 5;
			}

			if (this == The.player)
			{
				int strength = Mathf.FloorToInt(Mathf.Lerp(0, 2, lerp));
				Vibration.Impact(strength);
			}
		}
	}
}
