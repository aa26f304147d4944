/*
 * Drives an AI racing boat on top of Pawn's movement and physics. Start picks a skin, random
 * speeds and a difficulty that all bots share. StartMoving begins a repeating ChangeDir timer that
 * tweens the steering value direction. FixedUpdate adds steering near the track edges, sink
 * detection, landing, scripted flips in the air, a boost when the bot is slow, and a cheap mode
 * for boats behind the camera. Update sizes and fades the floating position label by camera
 * distance, stops accelerating past the finish and destroys bots left far behind the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotBoat : Pawn
{
    /// <summary>
    /// Static and shared by every bot. SetStarted sets it true 3 seconds after StartMoving, and
    /// only then does FixedUpdate apply the slow-speed boost.
    /// </summary>
    public static bool started = false;

    /// <summary>
    /// Skin indices recently taken by bots. GenerateSkin re-rolls any index found here, and a -1
    /// entry makes it also avoid skins whose name contains SailingBoat.
    /// </summary>
    public static Queue<int> usedSkins = new Queue<int>(4);

    private bool flipping;

    private float jumpPitch;

    /// <summary>
    /// Compared with Random.value in Jump, so 0.2 gives a one-in-five flip roll when the other
    /// conditions hold.
    /// </summary>
    private float flipChance = 0.2f;

    /// <summary>
    /// Set once the nose points backward mid-flip, so FixedUpdate can tell when the rotation has
    /// come back around to forward.
    /// </summary>
    private bool completingFlip;

    /// <summary>
    /// Cleared by every ChangeDir call and restored half a second later by CanChange, which limits
    /// how often FixedUpdate can force a steering change near the edges.
    /// </summary>
    private bool canChangeDir = true;

    public TextMesh positionText;

    public TextMesh positionTextOutline;

    public TextMesh positionTextOutline2;

    /// <summary>
    /// Static, so it persists across bots; Start only overwrites it when Var.startingLevel is below
    /// 40 or when it is still zero.
    /// </summary>
    public static int difficultyLevel = 0;

    public bool isBoss;

    public override void Start()
    {
        base.Start();
        // Grows the skin from zero to full size over half a second, with an overshoot at the end.
        LeanTween.value(base.gameObject, (float val) => {
            currentSkin.transform.localScale = Vector3.one * val;
        }, 0f, 1f, 0.5f).setEaseOutBack();
        this.GenerateSkin();
        // Writes a static value on Pawn, so each bot's Start replaces the value set by the
        // previous one.
        Pawn.baseNormalSpeed = UnityEngine.Random.Range(4f, 8f);
        if (Var.startingLevel < 40)
        {
            BotBoat.difficultyLevel = Var.startingLevel;
        }
        else if (BotBoat.difficultyLevel == 0)
        {
            BotBoat.difficultyLevel = UnityEngine.Random.Range(30, 50);
        }
        if (this.isBoss)
        {
            The.boss = this;
            // Difficulty adds 0.3 per level, capped at 20. At difficulty 20 the boss gets 41.5 + 6
            // = 47.5, and the cap is reached from difficulty 67 upward.
            this.baseFastSpeed = 41.5f + Mathf.Min(BotBoat.difficultyLevel * 0.3f, 20f);
            // Random.value is never below zero, so the boss never starts a flip.
            this.flipChance = -0.1f;
        }
        else
        {
            this.baseFastSpeed = UnityEngine.Random.Range(35f, 41f) + Mathf.Min(BotBoat.difficultyLevel * 0.3f, 20f);
        }
        // Bots created during Gameplay start moving at once.
        if (The.gameLogic.gameState == GameState.Gameplay)
        {
            this.StartMoving();
        }
    }

    public override void StartMoving()
    {
        base.StartMoving();
        // Half of the bots get a perfectBoost of 50 at launch.
        if (UnityEngine.Random.value > 0.5f)
        {
            this.perfectBoost = 50f;
        }
        this.direction = 0f;
        // The first steering change comes after 1 to 2 seconds, then repeats every 5 to 7 seconds;
        // both values are rolled once per call.
        base.InvokeRepeating("ChangeDir", UnityEngine.Random.Range(1f, 2f), UnityEngine.Random.Range(5f, 7f));
        this.accelerating = true;
        base.Invoke("SetStarted", 3f);
    }

    private void ChangeDir()
    {
        // No steering change while airborne or outside Gameplay, but the throttle below is still
        // applied.
        if (The.gameLogic.gameState == GameState.Gameplay && !this.inAir)
        {
            if (UnityEngine.Random.value > 0.5f)
            {
                // Half the time the bot eases back to going straight.
                LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, 0f, 0.5f);
            }
            else
            {
                // When nearly straight, a random turn of up to 15 either way is started; the side
                // check below then starts a second tween on the same value.
                if (Mathf.Abs(this.direction) < 0.5f)
                {
                    LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, UnityEngine.Random.Range(-15f, 15f), 0.5f);
                }
                // Picks a target with the sign opposite to the x position, so a boat right of
                // centre gets a value between -20 and 0.
                if (base.transform.position.x > 0f)
                {
                    LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, UnityEngine.Random.Range(-20f, 0f), 0.5f);
                }
                else
                {
                    LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, UnityEngine.Random.Range(0f, 20f), 0.5f);
                }
            }
        }
        this.canChangeDir = false;
        base.Invoke("CanChange", UnityEngine.Random.Range(0.5f, 0.5f));
    }

    private void SetStarted()
    {
        BotBoat.started = true;
    }

    private void CanChange()
    {
        this.canChangeDir = true;
    }

    private void GenerateSkin()
    {
        // The boss always uses the level's bossRacer and skips the used-skin bookkeeping.
        if (this.isBoss)
        {
            this.SetSkin(The.generateTrack.currentlevel.bossRacer);
            return;
        }
        int skinIndex = UnityEngine.Random.Range(0, The.generateTrack.currentlevel.regularRacers.Length);
        // Re-rolls by recursion until it finds an index not in usedSkins.
        if (BotBoat.usedSkins.Contains(skinIndex))
        {
            this.GenerateSkin();
            return;
        }
        ShipSkin shipSkin = The.generateTrack.currentlevel.regularRacers[skinIndex];
        // Also re-rolls the player's selected ship, and any SailingBoat skin while usedSkins holds
        // -1.
        if (shipSkin.name == Var.selectedShipName || (BotBoat.usedSkins.Contains(-1) && shipSkin.name.Contains("SailingBoat")))
        {
            this.GenerateSkin();
            return;
        }
        this.SetSkin(shipSkin);
        // Enqueue followed by Dequeue keeps the queue length fixed, so the new index replaces the
        // oldest one.
        BotBoat.usedSkins.Enqueue(skinIndex);
        BotBoat.usedSkins.Dequeue();
    }

    protected override void FixedUpdate()
    {
        // The body becomes kinematic once it is within 2 units of the track end point.
        this.rb.isKinematic = base.transform.position.z + 2f > The.generateTrack.endPoint.z;
        if (this.currentSkin)
        {
            // Skins within 60 units ahead of the camera use the high detail mode.
            if (base.transform.position.z <= The.gameCamera.transform.position.z + 60f)
            {
                this.currentSkin.SwitchDetailMode(DetailMode.High);
            }
            else
            {
                this.currentSkin.SwitchDetailMode(DetailMode.Low);
            }
        }
        base.FixedUpdate();
        this.Xdamp = 0f;
        if (this.inAir)
        {
            this.Xdamp = 5f;
        }
        // Slows sideways movement only while airborne: with Xdamp 5 and a 0.02 step, about 10
        // percent of x velocity is removed each step.
        this.rb.velocity -= new Vector3(this.rb.velocity.x, 0f, 0f) * this.Xdamp * Time.fixedDeltaTime;
        if (!this.crashed)
        {
            if (!this.inAir)
            {
                // Beyond a quarter of the track width from the centre, an extra ChangeDir is
                // forced, at most about once per half second because of canChangeDir.
                if (this.canChangeDir && Mathf.Abs(base.transform.position.x) > Var.trackWidth / 4f)
                {
                    this.ChangeDir();
                }
                Vector3 up = base.transform.up;
                // up.y below -0.2 means the boat has tilted more than about 101 degrees, which
                // counts as sinking.
                if (up.y < -0.2f)
                {
                    this.Crash(Pawn.CrashType.Sinking, false);
                }
            }
            else if (!this.cheapMode && Physics.Raycast(base.transform.position, Vector3.down, 1.5f))
            {
                this.Landing();
            }
            if (The.gameLogic.gameState != GameState.Gameplay || this.inAir)
            {
                // Caps upward speed at maxJumpSpeed while airborne or outside Gameplay.
                this.rb.velocity = new Vector3(this.rb.velocity.x, Mathf.Min(this.rb.velocity.y, this.maxJumpSpeed), this.rb.velocity.z);
                // Without a flip, spin is stopped and the rotation is pulled back toward level at
                // rate 10 per second.
                if (!this.flipping || this.cheapMode)
                {
                    this.rb.angularVelocity = Vector3.zero;
                    this.rb.rotation = Quaternion.Lerp(this.rb.rotation, Quaternion.identity, 10f * Time.fixedDeltaTime);
                }
                else
                {
                    // Keeps pitching the boat around the x axis. completingFlip becomes true once
                    // forward.z drops below -0.75, and the flip ends when forward.z rises past
                    // 0.8, so the boat must complete the full loop.
                    this.rb.AddTorque(new Vector3(-Time.fixedDeltaTime * 250f, 0f, 0f));
                    if (!this.completingFlip)
                    {
                        if (base.transform.forward.z < -0.75f)
                        {
                            this.completingFlip = true;
                        }
                    }
                    else
                    {
                        if (base.transform.forward.z > 0.8f)
                        {
                            this.completingFlip = false;
                            this.rb.angularVelocity = Vector3.zero;
                            this.flipping = false;
                        }
                    }
                }
            }
            else if (BotBoat.started)
            {
                // A bot on the water below speed 8.5 gets a boost of 600 to recover; otherwise it
                // gets none.
                if (this.rb.velocity.magnitude < 8.5f)
                {
                    this.perfectBoost = 600f;
                }
                else
                {
                    this.perfectBoost = 0f;
                }
            }
            // Yaw follows sideways velocity, clamped to 45 degrees either way, and rotates only
            // the skin, not the body.
            this.yaw = Mathf.Lerp(this.yaw, Mathf.Clamp(this.rb.velocity.x, -45f, 45f), 15f * Time.fixedDeltaTime);
            this.currentSkin.transform.localRotation = Quaternion.Euler(0f, this.yaw, 0f);
        }
        // More than 10 units behind the camera the boat switches to cheap mode; at exactly 10
        // behind, neither branch runs.
        if (base.transform.position.z < The.gameCamera.transform.position.z - 10f)
        {
            this.EnableCheapMode();
            return;
        }
        if (base.transform.position.z > The.gameCamera.transform.position.z - 10f)
        {
            this.DisableCheapMode();
        }
    }

    public override void Landing()
    {
        base.Landing();
        // Clears flip state so that a flip cut short by landing does not carry into the next jump.
        this.flipping = false;
        this.completingFlip = false;
        this.ChangeDir();
        this.DetectCeiling();
    }

    public override void Crash(Pawn.CrashType targetType, bool modifyCrashType = false)
    {
        // Boats in cheap mode ignore crashes, so their label also stays on.
        if (this.cheapMode)
        {
            return;
        }
        base.Crash(targetType, modifyCrashType);
        this.positionText.gameObject.SetActive(false);
    }

    public override void Jump()
    {
        base.Jump();
        LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, 0f, 0.5f);
        this.jumpPitch = UnityEngine.Random.Range(-15f, 15f);
        // A flip needs the chance roll, speed over 20, canFlip, no ramp jump and no cheap mode.
        if (UnityEngine.Random.value < this.flipChance && this.rb.velocity.magnitude > 20f && this.canFlip && !this.rampJump && !this.cheapMode)
        {
            this.flipping = true;
        }
    }

    private void OnDestroy()
    {
        // Cancels tweens only during play, not when the object is destroyed in the editor.
        if (Application.isPlaying)
        {
            LeanTween.cancel(base.gameObject);
        }
    }

    private void Update()
    {
        if (!this.cheapMode)
        {
            float cameraDistance = Vector3.Distance(this.positionText.transform.position, The.gameCamera.transform.position);
            // Scale grows with squared camera distance: at 50 units it is 2500/7500 + 0.35 ≈ 0.68,
            // and it is clamped to 0.5–2.
            this.positionText.transform.localScale = Vector3.one * Mathf.Clamp(cameraDistance * cameraDistance / 7500f + 0.35f, 0.5f, 2f);
            this.positionText.text = base.racePosition.ToString() + Rennotra.Math.Math.GetLastIntegerSuffix(base.racePosition);
            // Alpha is 4 - distance/20, so the label is fully opaque up to 60 units and invisible
            // from 80.
            this.positionText.color = new Color(this.positionText.color.r, this.positionText.color.g, this.positionText.color.b, Mathf.Clamp01(4f - cameraDistance / 20f));
            this.positionTextOutline.text = this.positionText.text;
            this.positionTextOutline.color = new Color(this.positionTextOutline.color.r, this.positionTextOutline.color.g, this.positionTextOutline.color.b, Mathf.Clamp01(4f - cameraDistance / 20f));
            // The second outline is optional and only gets its text updated, not its alpha.
            if (this.positionTextOutline2 != null)
            {
                this.positionTextOutline2.text = this.positionText.text;
            }
        }
        if (The.gameLogic.gameState == GameState.Gameplay)
        {
            // Past the finish line the bot stops accelerating, drops normalSpeed to zero and
            // straightens out.
            if (base.transform.position.z > The.generateTrack.finishPosition && this.accelerating)
            {
                this.accelerating = false;
                this.normalSpeed = 0f;
                LeanTween.value(base.gameObject, (float val) => this.direction = val, this.direction, 0f, 0.5f);
            }
            // Bots more than 250 units behind the player are removed from the pawn list and
            // destroyed.
            if (The.player.transform.position.z - 250f > base.transform.position.z)
            {
                The.gameLogic.pawns.Remove(this);
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }

    public override void EnableCrown()
    {
        base.EnableCrown();
        // The crown and the position label are never shown together.
        this.positionText.gameObject.SetActive(false);
    }

    public override void DisableCrown()
    {
        base.DisableCrown();
        this.positionText.gameObject.SetActive(true);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // Turns the label to face the camera each frame, after movement has been applied.
        this.positionText.transform.rotation = The.gameCamera.transform.rotation;
    }
}
