/*
 * Drives the player's boat on top of Pawn. Each physics step it reads pointer, keyboard and
 * joystick input through ActionInput, then steers by changing direction, spins the boat while
 * airborne, counts flips and distance, and fades the engine and mid-air sounds. Landing uses front
 * and back raycasts to judge a perfect landing and turns the flip count into a timed perfectBoost.
 * A LeanTween delayed call later clears that boost, and its id in boostID lets a jump or a later
 * landing cancel it. Crash either starts the unsinkable flip-over coroutine or records the crash
 * and hands off to the base class and the GUI game over, while ResetPlayer's coroutine restores
 * rigidbody and transform state. Coins from AddCoins build up in a streak that Update flushes to
 * the GUI after 0.3 seconds with no new coins.
 */
using System.Collections;
using UnityEngine;

public class PlayerControl : Pawn
{
	public static float playerStartingSpeed = 3f;

	/// <summary>
	/// Shared by every instance. StartMoving overwrites it from the boost level, and Landing
	/// multiplies perfectBoost by it.
	/// </summary>
	public static float boostMultiplier = 5f;

	[Header("Player")]
	public GameSound midAirSource;

	public AnimationCurve pullbackCurve;

	/// <summary>
	/// Recomputed each physics step as 0.1 plus 1% of the vertical speed, capped at +0.4, so it
	/// stays within 0.1 to 0.5; a vertical speed of -20 gives 0.3.
	/// </summary>
	private float midAirVolume;

	[HideInInspector]
	public bool mysteryBoxCollected;

	/// <summary>
	/// Counts flips over the whole run, whereas flipCount is cleared on landing by ResetFlipCount.
	/// </summary>
	internal int totalFlipCount;

	/// <summary>
	/// Consecutive perfect landings; any imperfect landing zeroes it, and it feeds the saved best
	/// streak.
	/// </summary>
	internal int perfectCount;

	/// <summary>
	/// Set once the nose points upward (forward.y &gt; 0). A flip is then counted only when the
	/// nose drops to forward.y &lt;= -0.5, so two separate thresholds keep one rotation from being
	/// counted more than once.
	/// </summary>
	internal bool completingFlip;

	private bool touching;

	private Vector2 oldTouchPos;

	private Vector2 touchPos;

	private Vector2 touchDelta;

	/// <summary>
	/// While true and not crashed, direction decays toward zero at the end of FixedUpdate.
	/// </summary>
	private bool autoAlignDirection;

	/// <summary>
	/// Grows while input is held but the boat barely moves along z; past 2.5 seconds it respawns
	/// the boat 15 units back. It shrinks again once input is released.
	/// </summary>
	private float stuckTimer;

	private float savedTimeScale;

	internal GameSound engineGameSound;

	/// <summary>
	/// engineVolume and enginePitch ramp through PlayEngineSound and StopEngineSound and are
	/// multiplied by Time.timeScale when applied.
	/// </summary>
	internal float engineVolume;

	internal float enginePitch;

	internal float coinStreakTimer;

	internal double coinStreak;

	/// <summary>
	/// Id of the pending call that clears perfectBoost; -1 until the first boost.
	/// </summary>
	private int boostID = -1;

	/// <summary>
	/// True while FlippingOverSequence runs. It blocks acceleration, air spin, take-off torque and
	/// a second start of the sequence.
	/// </summary>
	private bool flippingOver;

	private float maxAngularVelocity = 7f;

	public override void Awake()
	{
		base.Awake();
		// FixedUpdate writes this component's volume and source pitch every step, so the object
		// must carry a GameSound.
		engineGameSound = GetComponent<GameSound>();
		The.player = this;
	}

	public override void Start()
	{
		base.Start();
		maxJumpSpeed = 60f;
		// Scales angular drag by 0.6 + 0.4 × the speed multiplier. A multiplier of 1 leaves drag
		// unchanged; a multiplier of 2 gives 1.4 times the drag.
		rb.angularDrag *= 0.6f + Var.GetSpeedMultiplier(Var.speedLevel) * 0.4f;
		// Picks the first skin in list order that either matches the temporary selection or, when
		// that is null or empty, matches the saved ship name. A temporary name that matches no
		// skin leaves the skin unset here.
		foreach (ShipSkin shipSkin in The.gameLogic.shipSkins)
		{
			if (Var.tempSelectedShip == shipSkin.name || (shipSkin.name == Var.selectedShipName && string.IsNullOrEmpty(Var.tempSelectedShip)))
			{
				SetSkin(shipSkin);
				break;
			}
		}
		// ResetSequence reapplies the same cap after a respawn.
		rb.maxAngularVelocity = maxAngularVelocity;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		if (midAirSource.source)
		{
			// The mid-air loop plays only while airborne and outside both game-over states.
			midAirSource.source.enabled = inAir && The.gameLogic.gameState != GameState.GameOver && The.gameLogic.gameState != GameState.GameOverCoinsCollected;
			midAirVolume = 0.1f + Mathf.Clamp(Mathf.Abs(rb.velocity.y) * 0.01f, 0f, 0.4f);
		}
		if (midAirSource.source && midAirSource.source.enabled)
		{
			// Scaling by timeScale quiets the loop in slow motion and silences it at timeScale 0.
			midAirSource.volume = midAirVolume * Time.timeScale;
		}
		switch (The.gameLogic.gameState)
		{
		case GameState.Gameplay:
			if (ActionInput())
			{
				if (Mathf.Abs(rb.velocity.z) < 0.5f || rb.IsSleeping())
				{
					stuckTimer += Time.fixedDeltaTime;
					if (stuckTimer > 2.5f)
					{
						stuckTimer = 0f;
						// Respawns 15 units behind the current z position.
						ResetPlayer(base.transform.position.z - 15f);
					}
				}
				else
				{
					stuckTimer = 0f;
				}
				if (!inAir)
				{
					PlayEngineSound();
				}
				touchPos = Input.mousePosition;
				// With the button up, touching is forced true so keyboard and joystick input still
				// reach the steering block below. After a release set it false, the first held
				// step instead re-seeds oldTouchPos so the first drag delta is zero.
				if (!Input.GetMouseButton(0))
				{
					touching = true;
				}
				if (!touching)
				{
					oldTouchPos = touchPos;
					touching = true;
				}
				// Skips steering and spin while time is stopped.
				if (touching && Time.fixedDeltaTime > 0f && Time.timeScale > 0f)
				{
					accelerating = true;
					if (inAir)
					{
						autoAlignDirection = true;
						if (canFlip && !flippingOver)
						{
							// Lerp clamps its factor to 0..1, so torque is 0 at or below
							// normalSpeed and -75 at or above fastSpeed; halfway between the two
							// gives -37.5.
							float spinTorque = -Mathf.Lerp(0f, 75f, (speed - normalSpeed) / (fastSpeed - normalSpeed));
							// Every SpinSpeed power is applied in turn, so several of them stack.
							foreach (BoatPower boatPower in currentSkin.powers)
							{
								if (boatPower.type == BoatPower.Type.SpinSpeed)
								{
									spinTorque = boatPower.ModifyValue(spinTorque);
								}
							}
							rb.AddTorque(new Vector3(Time.fixedDeltaTime * spinTorque, 0f, 0f));
						}
					}
					else if (Input.GetMouseButton(0))
					{
						autoAlignDirection = false;
					}
					else
					{
						autoAlignDirection = true;
					}
					if (Input.GetMouseButton(0))
					{
						float aspectRatio = (float)Screen.width / (float)Screen.height;
						// The pixel drag is scaled by aspect ratio and fixedDeltaTime here, then
						// by fixedDeltaTime again with the sensitivity, which makes the steering
						// change depend on the step length squared.
						touchDelta = (touchPos - oldTouchPos) * aspectRatio * Time.fixedDeltaTime;
						if (inAir)
						{
							direction += touchDelta.x * Time.fixedDeltaTime * Var.airControlSensitivity;
						}
						else
						{
							direction += touchDelta.x * Time.fixedDeltaTime * Var.controlSensitivity;
						}
						oldTouchPos = touchPos;
					}
					else
					{
						// Axis input in -1..1 turns up to 256 degrees per second; a full axis at a
						// 0.02 s step adds 5.12.
						float horizontal = Input.GetAxis("Horizontal");
						direction += horizontal * 256f * Time.fixedDeltaTime;
					}
				}
			}
			else
			{
				// Released: stuckTimer decays, the engine fades, and clearing touching makes the
				// next press re-seed oldTouchPos.
				if (stuckTimer > 0f)
				{
					stuckTimer -= Time.fixedDeltaTime;
				}
				StopEngineSound();
				touching = false;
				accelerating = false;
				autoAlignDirection = true;
			}
			if (flippingOver)
			{
				accelerating = false;
			}
			if (canFlip && inAir)
			{
				// forward.y <= -0.5 means the nose is at least 30 degrees below horizontal.
				if (base.transform.forward.y <= -0.5f && completingFlip)
				{
					flipCount++;
					Var.flipCount++;
					Var.totalFlips++;
					totalFlipCount++;
					// Truncated to an int after the earnings multiplier. With 10 coins per flip
					// and a 1.5 multiplier, each flip adds 15, and the popup shows flipCount × 15
					// (45 on the third flip) even though only 15 is added.
					int flipCoins = (int)(Var.coinsPerFlip * Var.GetEarningsMultiplier(Var.earningLevel));
					Var.score += flipCoins;
					Var.coinsFromFlips += flipCoins;
					Var.coinsFromFlipsTotal += flipCoins;
					if (The.gameLogic.gameState == GameState.Gameplay)
					{
						The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.FlipCount, flipCount * flipCoins);
						// Flips beyond the clip array reuse its last clip.
						Audio.PlayClip(The.sound.flips[Mathf.Min(flipCount, The.sound.flips.Length - 1)]);
					}
					completingFlip = false;
				}
				if (base.transform.forward.y > 0f && !completingFlip)
				{
					completingFlip = true;
					if (!Var.tutorialCompleted && The.tutorial.jumpsFailed > 2 && ActionInput())
					{
						The.tutorial.EnableJumpTutorial();
					}
				}
			}
			// distance counts 10-unit segments and grows by at most one per step. At z = 35 with
			// distance 3, 3.5 > 3, so distance becomes 4, the total gains 10 and the GUI gets 40.
			if (base.transform.position.z / 10f > (float)distance)
			{
				distance++;
				Var.totalDistance += 10.0;
				The.guiControl.AddDistance((float)distance * 10f);
			}
			if (inAir)
			{
				StopEngineSound();
			}
			DetectCeiling();
			{
				// Each CoinMagnet power's value acts as a pickup radius. Null coins and coins
				// already being collected are skipped.
				foreach (BoatPower power in currentSkin.powers)
				{
					if (power.type != BoatPower.Type.CoinMagnet)
					{
						continue;
					}
					foreach (CoinItem generatedCoin in The.gameLogic.generatedCoins)
					{
						if (generatedCoin != null && !generatedCoin.distanceCollecting && Vector3.Distance(base.transform.position, generatedCoin.transform.position) < power.value)
						{
							generatedCoin.DistanceCollect();
						}
					}
				}
				// This break ends the Gameplay case, so it never runs into the GameOver handling.
				break;
			}
		case GameState.GameOver:
			accelerating = false;
			autoAlignDirection = true;
			if (!inAir && base.transform.position.z > The.generateTrack.finishPosition)
			{
				// Past the finish and on the ground, rotation eases toward upright by 10 ×
				// fixedDeltaTime per step.
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.identity, Time.fixedDeltaTime * 10f);
			}
			break;
		case GameState.GameOverCoinsCollected:
			accelerating = false;
			autoAlignDirection = true;
			StopEngineSound();
			break;
		}
		if (!crashed && autoAlignDirection)
		{
			// Exponential decay: each step removes 3 × dt of direction, keeping 94% per step at dt
			// 0.02.
			direction -= direction * 3f * Time.fixedDeltaTime;
		}
		if (crashed || The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.GameOverCoinsCollected)
		{
			bool slowDown = true;
			// In a won or lost race, the boat keeps its speed until it is 20 units past the finish
			// line.
			if ((The.gameLogic.gameOverType == GameOverType.LoseRace || The.gameLogic.gameOverType == GameOverType.WinRace) && The.finishline && base.transform.position.z < The.finishline.transform.position.z + 20f)
			{
				slowDown = false;
			}
			if (slowDown)
			{
				StopEngineSound();
				// Generic crashes skip this braking. Other crashes move speed toward 0 at
				// acceleration per second and shed 2 × dt of velocity per step.
				if (crashType != CrashType.Generic)
				{
					speed = Mathf.MoveTowards(speed, 0f, Time.fixedDeltaTime * acceleration);
					rb.velocity -= rb.velocity * Time.fixedDeltaTime * 2f;
				}
			}
		}
		// Applied in every state, so the engine ramps from the branches above always reach the
		// audio.
		engineGameSound.volume = engineVolume * Time.timeScale;
		engineGameSound.source.pitch = enginePitch * Time.timeScale;
	}

	/// <summary>
	/// hasFocus is not read, so focus gain and loss alike wait one frame and then clear touch and
	/// steering state. Without this, the next press could compute a drag delta from a stale
	/// position.
	/// </summary>
	private IEnumerator OnApplicationFocus(bool hasFocus)
	{
		yield return null;
		touching = false;
		oldTouchPos = new Vector2(Screen.width * 0.5f, 0f);
		touchPos = oldTouchPos;
		touchDelta = Vector2.zero;
		direction = 0f;
	}

	public override void ResetPlayer(float posZ = 0f)
	{
		// The reviving flag stops overlapping resets, and resets happen only during gameplay.
		if (!reviving && The.gameLogic.gameState == GameState.Gameplay)
		{
			reviving = true;
			canMove = false;
			The.guiControl.fadeAnimator.SetTrigger("FadeToBlack");
			The.guiControl.fadeAnimator.SetTrigger("FadeToGame");
			StartCoroutine(ResetSequence(posZ));
		}
	}

	/// <summary>
	/// canMove stays false from the start of the reset through the final 0.5 s wait, so ActionInput
	/// returns false until the boat has settled.
	/// </summary>
	private IEnumerator ResetSequence(float posZ = 0f)
	{
		yield return new WaitForSeconds(0.2f);
		if (sinkingParticles)
		{
			sinkingParticles.Stop();
		}
		crashed = false;
		crashType = CrashType.None;
		// The boat respawns 5 units up at posZ and falls onto the track, so the air flags are set
		// to match.
		inAir = true;
		grounded = false;
		canMove = false;
		direction = 0f;
		flipCount = 0;
		preCrashFlipCount = 0;
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		rb.drag = 0f;
		rb.angularDrag = 2f;
		rb.maxAngularVelocity = maxAngularVelocity;
		// Only pitch about X stays free, which matches the X-axis torques used for flips.
		rb.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		base.transform.rotation = Quaternion.identity;
		base.transform.position = new Vector3(0f, 5f, posZ);
		shadow.gameObject.SetActive(true);
		capsuleCollider.enabled = true;
		// Disables the skin's extra colliders and recomputes center of mass and inertia from the
		// colliders that remain.
		if (currentSkin.colliderHolder)
		{
			currentSkin.colliderHolder.SetActive(false);
			rb.ResetCenterOfMass();
			rb.ResetInertiaTensor();
		}
		// Turns collision back on between every child collider and every water piece, in case it
		// was switched off, so the boat can float again.
		Collider[] colliders = base.transform.GetComponentsInChildren<Collider>();
		foreach (TrackScript waterPiece in The.generateTrack.waterPieces)
		{
			foreach (Collider collider in colliders)
			{
				Physics.IgnoreCollision(waterPiece.meshCollider, collider, false);
			}
		}
		The.gameCamera.ResetCamPosition();
		if (!Var.tutorialCompleted)
		{
			The.tutorial.ShowHoldHand();
			if (The.tutorial.jumpsFailed > 2)
			{
				The.tutorial.ShowTutorialText();
			}
		}
		yield return new WaitForSeconds(0.5f);
		reviving = false;
		canMove = true;
	}

	/// <summary>
	/// Runs in three phases: sink and straighten, pop up with an optional roll, then unroll.
	/// flippingOver is cleared before the last phase.
	/// </summary>
	private IEnumerator FlippingOverSequence()
	{
		float t = 0f;
		Quaternion startRot = base.transform.rotation;
		float velocity = rb.velocity.z;
		canBob = false;
		RollDirection rollDirection = RollDirection.None;
		if (bigSplashPrefab)
		{
			GameEffect splashEffect = Object.Instantiate(bigSplashPrefab, new Vector3(base.transform.position.x, groundHeight, base.transform.position.z), Quaternion.Euler(0f, direction, 0f));
			splashEffect.transform.SetParent(base.transform);
			splashEffect.SetParticleColor(The.generateTrack.particleGradient);
		}
		// Left above 0.65 (35%), right between 0.35 and 0.65 (30%), otherwise no roll (35%).
		float rollChoice = Random.value;
		if (rollChoice > 0.65f)
		{
			rollDirection = RollDirection.Left;
		}
		else if (rollChoice > 0.35f)
		{
			rollDirection = RollDirection.Right;
		}
		float delta;
		float origin;
		while (t < 1f)
		{
			// Lasts about 0.67 s. Upward velocity is removed so the boat only sinks, while the
			// graphics slide 2 units down and the rotation eases upright.
			t += Time.deltaTime * 1.5f;
			Vector3 sinkVelocity = rb.velocity;
			if (sinkVelocity.y > 0f)
			{
				sinkVelocity.y = 0f;
			}
			rb.velocity = sinkVelocity;
			base.transform.rotation = Quaternion.Lerp(startRot, Quaternion.identity, t);
			graphicsHolder.position = Vector3.Lerp(base.transform.position, base.transform.position + new Vector3(0f, -2f, 0f), t);
			yield return null;
		}
		bool isSinking = true;
		rb.MovePosition(rb.position + new Vector3(0f, 0.2f, 0f));
		// Launches upward at 14 with half the forward speed captured at the start.
		rb.velocity = new Vector3(rb.velocity.x, 14f, velocity * 0.5f);
		if (unsinkParticlesPrefab)
		{
			GameEffect unsinkEffect = Object.Instantiate(unsinkParticlesPrefab, base.transform.position, Quaternion.Euler(0f, direction, 0f));
			unsinkEffect.transform.SetParent(base.transform);
			unsinkEffect.SetParticleColor(The.generateTrack.particleGradient);
		}
		delta = 0f;
		float targetAngle = 0f;
		switch (rollDirection)
		{
		case RollDirection.Left:
			targetAngle = -180f;
			delta = 1f;
			break;
		case RollDirection.Right:
			targetAngle = 180f;
			delta = -1f;
			break;
		}
		t = 0f;
		while (isSinking)
		{
			// Pitch follows vertical speed at 4 degrees per unit, clamped to ±40; a vertical speed
			// of 5 gives -20 degrees.
			base.transform.rotation = Quaternion.Euler(Mathf.Clamp(-rb.velocity.y * 4f, -40f, 40f), base.transform.localEulerAngles.y, 0f);
			Vector3 riseVelocity = rb.velocity;
			riseVelocity.y -= riseVelocity.y * 0.5f * Time.deltaTime;
			rb.velocity = riseVelocity;
			// The roll starts at ±180 degrees and turns 190 degrees per second; with no roll it
			// stays at 0.
			targetAngle += 190f * delta * Time.deltaTime;
			contents.localRotation = Quaternion.Euler(0f, 0f, targetAngle);
			// The rise ends once the boat is falling and touching ground or water.
			if (rb.velocity.y < 0f && (grounded || !inAir))
			{
				isSinking = false;
			}
			if (t < 1f)
			{
				// The graphics return from 2 units below over about 0.2 s.
				t += Time.deltaTime * 5f;
				graphicsHolder.position = Vector3.Lerp(base.transform.position + new Vector3(0f, -2f, 0f), base.transform.position, t);
			}
			yield return null;
		}
		canBob = true;
		bobSpeed += new Vector3(0f, -4f, 0f);
		flippingOver = false;
		t = 0f;
		origin = targetAngle;
		while (t < 1f)
		{
			t += Time.deltaTime * 3f;
			// LerpAngle takes the shortest way back to 0 from wherever the roll stopped, over
			// about a third of a second.
			targetAngle = Mathf.LerpAngle(origin, 0f, t);
			contents.localRotation = Quaternion.Euler(0f, 0f, targetAngle);
			yield return null;
		}
	}

	public override void Crash(CrashType targetType, bool modifyCrashType = false)
	{
		// God mode, the debug menu's cheat, keeps the player from crashing.
		if (Cheats.godmode)
			return;
		if (!crashed)
		{
			// A sinking crash becomes the flip-over when the global unsinkable flag is set or the
			// skin has Unsinkable. Velocity drops to 30%, and repeat calls during a flip-over
			// return without crashing.
			if (targetType == CrashType.Sinking && (Var.unsinkableActive || currentSkin.GetSpecificPower(BoatPower.Type.Unsinkable) != null))
			{
				if (!flippingOver)
				{
					flippingOver = true;
					StartCoroutine(FlippingOverSequence());
					rb.velocity *= 0.3f;
				}
				return;
			}
			Vibration.Notification(IosTapticFeedback.NotificationFeedback.Error);
		}
		// Delay before the tutorial reset and before the GUI game over.
		float resetDelay = 2f;
		if (targetType == CrashType.Generic)
		{
			resetDelay = 2.5f;
		}
		// In the tutorial, a crash schedules a respawn at the tutorial's reset point and counts a
		// failed jump instead of ending the run.
		if (!crashed && !Var.tutorialCompleted && !reviving)
		{
			LeanTween.delayedCall(resetDelay, () =>
			{
				ResetPlayer(The.tutorial.GetResetPoint());
			});
			The.tutorial.HideHoldHand();
			The.tutorial.jumpsFailed++;
		}
		bool sank = false;
		if (!crashed)
		{
			switch (targetType)
			{
			case CrashType.None:
				The.gameLogic.initialCrashType = SpecificCrashType.None;
				break;
			case CrashType.Generic:
				The.gameLogic.initialCrashType = SpecificCrashType.SolidCrash;
				break;
			// A sinking crash is recorded as Sinking only if flips were made before it; otherwise
			// it counts as an obstacle crash.
			case CrashType.Sinking:
				sank = true;
				if (preCrashFlipCount > 0)
				{
					The.gameLogic.initialCrashType = SpecificCrashType.Sinking;
				}
				else
				{
					The.gameLogic.initialCrashType = SpecificCrashType.ObstacleCrash;
				}
				break;
			}
		}
		// Counts consecutive sinking crashes. Any other call, including a repeat while already
		// crashed, resets it to 0.
		if (sank)
		{
			Var.sinkInARow++;
		}
		else
		{
			Var.sinkInARow = 0;
		}
		base.Crash(targetType, modifyCrashType);
		if (The.gameLogic.gameState == GameState.GameOver)
		{
			return;
		}
		// Tutorial runs skip the crash stats and the game-over screen because a reset is already
		// scheduled.
		if (Var.tutorialCompleted)
		{
			if (targetType == CrashType.Generic)
			{
				Var.timesCrashed++;
				Var.timesCrashedTotal++;
			}
			The.guiControl.GameOver(GameOverType.Crash, resetDelay);
		}
	}

	public override void StartMoving()
	{
		base.StartMoving();
		// The boost value is re-read from the current boost level on every start.
		boostMultiplier = Var.GetBoostVal(Var.boostLevel);
		normalSpeed = playerStartingSpeed;
		if (midAirSource.source)
		{
			midAirSource.source.enabled = false;
			midAirSource.source.clip = The.sound.midAir;
		}
	}

	internal void PlayEngineSound()
	{
		// Ramps at 2 per second. With a 0.02 step, volume goes from 0 to 1.5 in 38 steps and can
		// overshoot the cap by at most one step.
		if (engineVolume < 1.5f)
		{
			engineVolume += 2f * Time.fixedDeltaTime;
		}
		if (enginePitch < 1f)
		{
			enginePitch += 2f * Time.fixedDeltaTime;
		}
	}

	internal void StopEngineSound()
	{
		if (engineVolume > 0f)
		{
			engineVolume -= 2f * Time.fixedDeltaTime;
		}
		if (enginePitch > 0f)
		{
			enginePitch -= 2f * Time.fixedDeltaTime;
		}
	}

	/// <summary>
	/// Cancels any pending boost and zeroes perfectBoost before the base jump.
	/// </summary>
	public override void Jump()
	{
		LeanTween.cancel(boostID);
		perfectBoost = 0f;
		base.Jump();
		Var.jumps++;
		Var.jumpsTotal++;
		if (canFlip)
		{
			Audio.PlayClip(The.sound.takeOff, 0.55f);
			if (canStartRot && ActionInput() && !flippingOver)
			{
				// Take-off impulse of -30 × speedMultiplier^1.1: -30 at a multiplier of 1, about
				// -64.3 at 2. canStartRot allows it once per landing.
				rb.AddTorque(new Vector3(-30f * Mathf.Pow(Var.GetSpeedMultiplier(Var.speedLevel), 1.1f), 0f, 0f), ForceMode.Impulse);
				canStartRot = false;
			}
		}
	}

	public bool ActionInput()
	{
		// Input counts only while the boat can move, isn't crashed, the console is closed, the
		// pointer isn't blocked and none of the three menus is open.
		if (!canMove || crashed || Rennotra.Console.isEnabled || TouchControls.IsPointerBlocked() || The.guiControl.shopMenu.open || The.guiControl.optionsMenu.open || The.guiControl.chellangeCompletePopup.open)
		{
			return false;
		}
		return Input.GetMouseButton(0) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.Joystick1Button0) || Input.GetKey(KeyCode.Joystick1Button1) || Input.GetKey(KeyCode.Joystick1Button2) || Input.GetKey(KeyCode.Joystick1Button3) || Input.GetKey(KeyCode.Joystick1Button4) || Input.GetKey(KeyCode.Joystick1Button5) || Input.GetKey(KeyCode.Joystick1Button6) || Input.GetKey(KeyCode.Joystick1Button7) || Input.GetKey(KeyCode.Joystick1Button8) || Input.GetKey(KeyCode.Joystick1Button9) || Input.GetKey(KeyCode.Joystick1Button10) || Input.GetKey(KeyCode.Joystick1Button11) || Input.GetKey(KeyCode.Joystick1Button12) || Input.GetKey(KeyCode.Joystick1Button13) || Input.GetKey(KeyCode.Joystick1Button14) || Input.GetKey(KeyCode.Joystick1Button15) || Input.GetKey(KeyCode.Joystick1Button16) || Input.GetKey(KeyCode.Joystick1Button17) || Input.GetKey(KeyCode.Joystick1Button18) || Input.GetKey(KeyCode.Joystick1Button19);
	}

	public void AddCoins(double amount)
	{
		// Applies the earnings multiplier and then each Coins power; 5 coins at a multiplier of 2
		// become 10.
		double coins = amount * Var.GetEarningsMultiplier(Var.earningLevel);
		foreach (BoatPower boatPower in currentSkin.powers)
		{
			if (boatPower.type == BoatPower.Type.Coins)
			{
				coins = boatPower.ModifyValue((float)coins);
			}
		}
		// Each pickup restarts the 0.3 s window, so coins collected in quick succession merge into
		// one streak.
		coinStreakTimer = 0.3f;
		coinStreak += coins;
		Var.score += coins;
		The.guiControl.Refresh();
	}

	private void Update()
	{
		// Uses deltaTime, so the flush waits while timeScale is 0. Score was already credited in
		// AddCoins; the flush only adds the streak, truncated to an int, to the track totals and
		// shows one combined effect.
		if (coinStreakTimer > 0f)
		{
			coinStreakTimer -= Time.deltaTime;
			if (coinStreakTimer <= 0f)
			{
				coinStreakTimer = 0f;
				if (coinStreak > 0.0)
				{
					The.guiControl.CreateCoinAddEffect(coinStreak);
					Var.coinsCollectedOnTrack += (int)coinStreak;
					Var.coinsCollectedOnTrackTotal += (int)coinStreak;
				}
				coinStreak = 0.0;
			}
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		// Holds the particle space level in world space after the base update, so particles don't
		// tilt with the boat.
		localParticleSpace.rotation = Quaternion.identity;
	}

	public void GameOver()
	{
	}

	public override void EnableCrown()
	{
		base.EnableCrown();
		Var.crownRecievedTimes++;
		Var.crownRecievedTotal++;
		Audio.PlayClip(The.sound.getCrown);
		Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
	}

	public override void DisableCrown()
	{
		base.DisableCrown();
		// The lose-crown sound plays only during gameplay, but the haptic plays in every state.
		if (The.gameLogic.gameState == GameState.Gameplay)
		{
			Audio.PlayClip(The.sound.loseCrown);
		}
		Vibration.Notification(IosTapticFeedback.NotificationFeedback.Error);
	}

	public override void Landing()
	{
		base.Landing();
		if (The.gameLogic.gameState == GameState.Gameplay && !crashed)
		{
			// Re-arms the take-off torque and removes vertical speed and spin so the landing
			// doesn't bounce or keep rotating.
			canStartRot = true;
			rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
			rb.angularVelocity = Vector3.zero;
			if (canFlip)
			{
				float backDistance = 0f;
				// A ray that hits nothing leaves that distance at 0.
				if (Physics.Raycast(new Ray(back.position, -Vector3.up), out var hitInfo))
				{
					backDistance = hitInfo.distance;
				}
				float frontDistance = 0f;
				if (Physics.Raycast(new Ray(front.position, -Vector3.up), out hitInfo))
				{
					frontDistance = hitInfo.distance;
				}
				float boostFactor = 1f;
				// Perfect when the front and back ground distances differ by less than 0.65 and
				// the front is ahead of the back in z; for example, 0.9 and 0.5 differ by 0.4,
				// which is perfect.
				if ((Mathf.Abs(backDistance - frontDistance) < 0.65f && front.transform.position.z > back.transform.position.z) || Cheats.alwaysPerfect)
				{
					boostFactor = 1f;
					perfectCount++;
					if (perfectCount > Var.perfectLandingStreak)
					{
						Var.perfectLandingStreak = perfectCount;
					}
				}
				else
				{
					perfectCount = 0;
					Vibration.Impact();
				}
				// A boost needs at least one flip and the boat landing upright (up.y > 0.1).
				if (flipCount > 0 && base.transform.up.y > 0.1f)
				{
					BoatPower specificPower = currentSkin.GetSpecificPower(BoatPower.Type.Boost);
					LeanTween.cancel(boostID);
					// Flip counts past the end of the table use its last entry. A table value of
					// 0.5 with a boost multiplier of 3 gives 0.5 × 3 × 1 × 10 = 15.
					perfectBoost = The.gameLogic.perfectBoostValues[Mathf.Clamp(flipCount, 0, The.gameLogic.perfectBoostValues.Length - 1)] * boostMultiplier * boostFactor * 10f;
					if (specificPower != null)
					{
						PlayBoostParticles(isSpecial: true);
						perfectBoost = specificPower.ModifyValue(perfectBoost);
					}
					else
					{
						PlayBoostParticles(isSpecial: false);
					}
					// After boostTime the boost is cleared; the stored id lets Jump or the next
					// landing cancel this call.
					boostID = LeanTween.delayedCall(Var.boostTime, () =>
					{
						perfectBoost = 0f;
					}).id;
					if (flipCount == 2)
					{
						Var.doubleFlips++;
						Var.doubleFlipsTotal++;
					}
					if (flipCount == 3)
					{
						Var.tripleFlips++;
						Var.tripleFlipsTotal++;
					}
					Vibration.Impact(Haptic.HapticImpactStyle.Heavy);
					// Only indices 1 to 3 play a sound, so a skin's own boost sounds need three
					// clips once flip counts reach 3.
					int soundIndex = Mathf.Clamp(flipCount, 0, The.sound.boostStartSounds.Length - 1);
					GameSound gameSound = null;
					The.gameCamera.BoostParticles(soundIndex);
					AudioClip[] boostSounds = The.sound.boostStartSounds;
					if (currentSkin.boostSounds != null && currentSkin.boostSounds.Length > 0)
					{
						boostSounds = currentSkin.boostSounds;
					}
					switch (soundIndex)
					{
					case 1:
						gameSound = Audio.PlayClip(boostSounds[0]);
						break;
					case 2:
						gameSound = Audio.PlayClip(boostSounds[1]);
						break;
					case 3:
						gameSound = Audio.PlayClip(boostSounds[2]);
						break;
					}
					if (perfectSplashPrefab)
					{
						GameEffect gameEffect = Object.Instantiate(perfectSplashPrefab, base.transform.position, Quaternion.Euler(0f, direction, 0f));
						gameEffect.transform.SetParent(base.transform);
						gameEffect.SetParticleColor(The.generateTrack.particleGradient);
					}
					// Ten or more flips use a different popup message.
					if (flipCount >= 10)
					{
						The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.LandingPerfect, flipCount);
					}
					else
					{
						The.guiControl.ShowFollowPopup(GuiControl.FollowMessage.Landing, flipCount);
					}
					if (!Var.tutorialCompleted)
					{
						The.tutorial.jumpsCleared++;
						// The hold hand is hidden exactly on the third cleared jump.
						if (The.tutorial.jumpsCleared == 3)
						{
							The.tutorial.HideHoldHand();
						}
					}
					ResetFlipCount();
				}
			}
			ResetFlipCount();
		}
	}

	public void PlayBoostParticles(bool isSpecial)
	{
		// A skin's non-empty particle set replaces the default set.
		ParticleSystem[] particles = new ParticleSystem[0];
		if (isSpecial)
		{
			particles = specialBoostParticles;
			if (currentSkin.specialBoostParticles.Length > 0)
			{
				particles = currentSkin.specialBoostParticles;
			}
		}
		else
		{
			particles = boostParticles;
			if (currentSkin.boostParticles.Length > 0)
			{
				particles = currentSkin.boostParticles;
			}
		}
		if (particles.Length != 0)
		{
			foreach (ParticleSystem particleSystem in particles)
			{
				particleSystem.Play();
			}
		}
	}

	/// <summary>
	/// Chosen at random in FlippingOverSequence to set which way the contents roll.
	/// </summary>
	public enum RollDirection
	{
		None,
		Left,
		Right
	}
}
