/*
 * Builds an endless boat-race track by chaining prefab pieces end to end ahead of the camera, and
 * does the same for environment scenery and clouds. Start picks the level, applies its colours,
 * lays the opening pieces and racers, and sets the level length. LateUpdate then adds at most one
 * track piece, one environment piece and one cloud per frame while the camera is near each chain's
 * end. GeneratePiece turns the last pieces into flat pieces and a finish line, and GetTrackPiece
 * uses buffersNeeded and the ramp flags to insert flat gaps. Coin arcs come from a coroutine that
 * simulates the player's jump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rennotra.Math;

public class GenerateTrack : MonoBehaviour
{
    [Reorderable] public levelData[] normalLevels;
    [Reorderable] public levelData[] bonusLevels;
    [Header("Track Pieces")]
    public TrackScript flatPiece;
    public TrackScript finishlinePiece;
    public TrackScript simpleJump;
    public TrackScript[] bonusPieces1;
    public TrackScript[] bonusPieces2;
    public TrackScript[] bonusPieces3;
    public TrackScript[] bonusPieces4;
    public TrackScript[] bonusPieces5;
    public TrackScript[] bonusPieces6;

    [Header("Prefabs")]
    public GameEffect explosionPrefab;
    public GameEffect smokeEffectPrefab;
    public CoinItem coinPrefab;
    public CoinSpawner[] coinShapes;
    public ParticleSystem.MinMaxGradient particleGradient;

    /// <summary>
    /// Counts every track piece generated this level, including the opening and tutorial pieces;
    /// GeneratePiece compares it with levelLength to place the finish line.
    /// </summary>
    [HideInInspector] public int pieceCount = 0;
    public Transform trackParent;
    public Transform cloudParent;
    /// <summary>
    /// World position where the next track piece is instantiated; each new piece moves it to that
    /// piece's own endPoint marker.
    /// </summary>
    [HideInInspector] public Vector3 endPoint;
    /// <summary>
    /// Same chaining point for environment pieces, starting 1.5 units below the track.
    /// </summary>
    [HideInInspector] public Vector3 envEndPoint;
    /// <summary>
    /// Number of flat pieces still owed after a piece that asked for a gap; GetTrackPiece counts it
    /// down.
    /// </summary>
    int buffersNeeded = 0;

    public bool useDebugVal = false;
    public int currentLevelId = 0;
    [HideInInspector] public levelData currentlevel;
    public float enemySpwanDistance;
    public AnimationCurve objectAppearCurve;
    bool needsFinishLine = false;
    bool hasFinish = false;
    /// <summary>
    /// Number of pieces before the finish that are forced flat; Start sets it to 0 in the tutorial.
    /// </summary>
    public int finishBufferLength = 8;
    /// <summary>
    /// Pool GetTrackPiece draws from: the level's own pieces plus every bonus set unlocked so far.
    /// </summary>
    private List<TrackScript> allTrackPieces = new List<TrackScript>();
    public float finishPosition = Mathf.Infinity;

    [Header("Ramps")]
    public Transform[] rampPatterns;
    public JumpRamp smallRampPrefab;
    public JumpRamp bigRampPrefab;
    [Header("Graphics")]
    public Material crashedBoatMaterial;
    /// <summary>
    /// Z position where the next cloud is placed; it only grows.
    /// </summary>
    float cloudTrigger = 0;
    TrackScript.pieceType lastPieceType;
    [HideInInspector] public bool transitionMade = true;
    int levelLength = 75;
    /// <summary>
    /// Counted down only while flat buffer pieces are handed out, and wrapped back to 120 when it
    /// reaches zero.
    /// </summary>
    internal int rampCountdown = 120;
    internal List<TrackScript> waterPieces = new List<TrackScript>();
    internal bool currentRampSpawned = false;
    internal bool spawningRamp = false;
    internal int rampIntroPieces;

    /// <summary>
    /// Registers this instance as The.generateTrack and places both chain points at the track
    /// parent, so it has to run before anything else calls GeneratePiece.
    /// </summary>
    private void Awake()
    {
        rampCountdown = Var.rampSpawnGap + (Var.startingLevel * 3);
        The.generateTrack = this;
        endPoint = trackParent.transform.position;
        envEndPoint = endPoint + new Vector3(0, -1.5f, 0);
    }

    /// <summary>
    /// Saves progress and fades the sky, fog and global water shader colours over 1.2 seconds from
    /// their current values to currentlevel's. The next level is then measured from the player's
    /// current position: for example, a levelLength of 80 and a tileLength of 10 add 800 to the
    /// player's distance.
    /// </summary>
    public void ChangeLevelColors()
    {
        Var.SaveData();
        The.gameCamera.LevelUpEffects();

        Var.levelDistanceStart = The.player.transform.position.z;
        Var.levelCompleteDistance = The.player.distance + (levelLength * Var.tileLength);

        Color skyBotColor = currentlevel.GradientBotColor;
        Color skyTopColor = currentlevel.GradientTopColor;

        LeanTween.value(gameObject, col => { The.background.cam.backgroundColor = col; }, The.background.cam.backgroundColor, skyBotColor, 1.2f).setEaseOutQuad();
        LeanTween.value(gameObject, col => { The.background.skyGradient.color = col; }, The.background.skyGradient.color, skyTopColor, 1.2f).setEaseOutQuad();
        LeanTween.value(gameObject, col => { RenderSettings.fogColor = col; }, RenderSettings.fogColor, skyBotColor, 1.2f).setEaseOutQuad();

        LeanTween.value(gameObject, col => { Shader.SetGlobalColor("_WaterColor", col); }, Shader.GetGlobalColor("_WaterColor"), currentlevel.waterColor, 1.2f).setEaseOutQuad();
        LeanTween.value(gameObject, col => { Shader.SetGlobalColor("_FoamColor", col); }, Shader.GetGlobalColor("_FoamColor"), currentlevel.foamColor, 1.2f).setEaseOutQuad();
        LeanTween.value(gameObject, col => { Shader.SetGlobalColor("_ShoreFoamColor", col); }, Shader.GetGlobalColor("_ShoreFoamColor"), currentlevel.shoreFoamColor, 1.2f).setEaseOutQuad();

        The.guiControl.RefreshLevel();
        currentRampSpawned = false;
    }

    /// <summary>
    /// Slot ids cycle through normalLevels.Length + 1 values, and the last slot is a bonus level.
    /// For example, with 4 normal levels and startingLevel 7, the id is 2, so normalLevels[2] is
    /// used, and bonusLevel is 1, so bonusPieces1 joins the pool. With startingLevel 9, the id is
    /// 4, which picks bonusLevels[1 % bonusLevels.Length].
    /// </summary>
    void SetCurrentLevel()
    {
        if (!useDebugVal) currentLevelId = Var.startingLevel;

        currentLevelId = currentLevelId % (normalLevels.Length + 1);

        // Always derived from Var.startingLevel, even when useDebugVal keeps an inspector id.
        int bonusLevel = (Var.startingLevel / (normalLevels.Length + 1));
        if (currentLevelId == normalLevels.Length)
        {
            currentlevel = bonusLevels[bonusLevel % bonusLevels.Length];
        }
        else
        {
            currentlevel = normalLevels[currentLevelId];
        }

        allTrackPieces.AddRange(currentlevel.levelTrackPieces);
        if (bonusLevel >= 1) allTrackPieces.AddRange(bonusPieces1);
        if (bonusLevel >= 2) allTrackPieces.AddRange(bonusPieces2);
        if (bonusLevel >= 3) allTrackPieces.AddRange(bonusPieces3);
        if (bonusLevel >= 4) allTrackPieces.AddRange(bonusPieces4);
        if (bonusLevel >= 5) allTrackPieces.AddRange(bonusPieces5);
        if (bonusLevel >= 6) allTrackPieces.AddRange(bonusPieces6);
    }

    /// <summary>
    /// SetCurrentLevel must run first, because every later step reads currentlevel.
    /// </summary>
    void Start()
    {
        SetCurrentLevel();

        particleGradient = new ParticleSystem.MinMaxGradient(currentlevel.ParticleColor1, currentlevel.ParticleColor2);

        The.background.cam.backgroundColor = currentlevel.GradientBotColor;
        The.background.skyGradient.color = currentlevel.GradientTopColor;
        RenderSettings.fogColor = currentlevel.GradientBotColor;

        // For example, a level length of 60 at startingLevel 25 gives 80 pieces, because the bonus
        // is capped at 20.
        levelLength = currentlevel.length + Mathf.Min(20, Var.startingLevel);
        if (!Var.tutorialCompleted) levelLength = 32;
        Var.levelCompleteDistance = (levelLength * Var.tileLength) - 10;
        // Racers are spread along this stretch, which stops short of the finish. For example, with
        // 80 pieces, lastSpawnFormFinish 10, 2 upgrades and a tileLength of 10, the result is 680.
        enemySpwanDistance = (levelLength - (The.racingControl.lastSpawnFormFinish + Var.timesUpgradedInLevel)) * Var.tileLength;
        Var.levelDistanceStart = 0;

        Shader.SetGlobalColor("_WaterColor", currentlevel.waterColor);
        Shader.SetGlobalColor("_FoamColor", currentlevel.foamColor);
        Shader.SetGlobalColor("_ShoreFoamColor", currentlevel.shoreFoamColor);

        if (currentlevel.dock)
        {
            var dock = Instantiate(currentlevel.dock, trackParent);
            dock.transform.position = new Vector3(The.player.transform.position.x -1, 0, The.player.transform.position.z + 0.5f);
        }

        The.racingControl.racersSpawned = 0;
        int side = 1;
        // Three flat pieces, each with a racer, and side flips so the racers alternate left and
        // right; canHaveRacer is false so GeneratePiece doesn't add a racer of its own.
        for (int i = 0; i < 3; i++)
        {
            GeneratePiece(flatPiece, false);
            The.racingControl.GenerateRacer((endPoint / 2.5f) + new Vector3(-Var.trackWidth * side / 4, 3, UnityEngine.Random.Range(-3, -.5f)));
            side *= -1;
        }

        // The tutorial is a fixed sequence and has no finish buffer, so pieceCount + 0 never
        // exceeds the 32-piece tutorial length and no piece is forced flat early.
        if (!Var.tutorialCompleted)
        {
            finishBufferLength = 0;
            The.tutorial.tutorialWaves = new System.Collections.Generic.List<TrackScript>();
            GeneratePiece(flatPiece);
            GeneratePiece(The.tutorial.tutorialCoinsL);
            GeneratePiece(The.tutorial.tutorialPieceLeft);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(The.tutorial.tutorialCoinsR);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(The.tutorial.tutorialPieceRight);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            The.tutorial.tutorialWaves.Add(GeneratePiece(The.tutorial.tutorialJump));
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            The.tutorial.tutorialWaves.Add(GeneratePiece(The.tutorial.tutorialJump2));
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(The.tutorial.tutorialObstacle);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
            GeneratePiece(flatPiece);
        }
        else
        {
            GeneratePiece(simpleJump);
        }

        The.racingControl.GenerateRacer((endPoint / 2) + new Vector3(-Var.trackWidth * side / 4, 3, UnityEngine.Random.Range(-3, -.5f)));
        // Runs in the tutorial too, so the first random draws after the fixed pieces start with
        // flat gaps.
        buffersNeeded = simpleJump.buffersNeeded;

        GenerateEnv();
        GenerateEnv();

        // GenerateCloud only places a cloud while the camera is within 500 units of cloudTrigger,
        // so these calls fill the sky ahead and then stop adding clouds.
        for (int i = 0; i < 30; i++) { GenerateCloud(); }
    }

    void LateUpdate()
    {
        // Looks further ahead as the camera rises, at three extra units per unit of height; at
        // most one piece is added per frame.
        if (The.gameCamera.transform.position.z + 150 + The.gameCamera.transform.position.y * 3 > endPoint.z) GeneratePiece();
        if (The.gameCamera.transform.position.z + 320 > envEndPoint.z) GenerateEnv();
        GenerateCloud();
    }

    /// <summary>
    /// Combines the static MeshRenderers under parentObj, inactive ones included, into static
    /// batches rooted at that object.
    /// </summary>
    void BatchChildren(GameObject parentObj)
    {
        List<GameObject> gameObjects = new List<GameObject>();
        var renderers = parentObj.GetComponentsInChildren<MeshRenderer>(true);

        foreach (var item in renderers)
        {
            if (item.gameObject.isStatic)
            {
                gameObjects.Add(item.gameObject);
            }
        }
        StaticBatchingUtility.Combine(gameObjects.ToArray(), parentObj);
    }

    /// <summary>
    /// Priority order: an explicit or random piece, then a forced flat piece in the finish buffer,
    /// then the finish line on the exact levelLength count. For example, with levelLength 80 and a
    /// buffer of 8, pieces 73 to 79 are flat and piece 80 is the finish line. Explicit pieces are
    /// overridden the same way.
    /// </summary>
    public TrackScript GeneratePiece(TrackScript piece = null, bool canHaveRacer = true)
    {
        pieceCount++;
        if (needsFinishLine || pieceCount + finishBufferLength > levelLength)
        {
            piece = flatPiece;
        }

        if (piece == null)
        {
            piece = GetTrackPiece();
        }

        if (pieceCount == levelLength)
        {
            piece = finishlinePiece;
            hasFinish = true;
            needsFinishLine = false;
        }

        TrackScript createdPiece = Instantiate(piece, endPoint, Quaternion.identity);
        endPoint = createdPiece.endPoint.position;
        createdPiece.transform.parent = trackParent;

        // Racers are spaced evenly over enemySpwanDistance. For example, 680 / 4 racers is 170
        // units each, so with 2 already spawned the next one needs endPoint.z > 340. The racer
        // appears 150 units ahead of the player, within a third of the track width.
        if (piece == flatPiece && endPoint.z > (enemySpwanDistance / The.racingControl.racerCount) * The.racingControl.racersSpawned) 
        {
            if (canHaveRacer) {
                The.racingControl.GenerateRacer(new Vector3(0, 0, The.player.transform.position.z + 150) + new Vector3(Random.Range(-Var.trackWidth / 3, Var.trackWidth / 3), 3, Random.Range(-3, -.5f)));
            }
        }
        return createdPiece;
    }

    /// <summary>
    /// Chains environment pieces the same way as track pieces, but keeps each prefab's rotation and
    /// re-batches both the track and cloud parents after each one.
    /// </summary>
    public void GenerateEnv(TrackScript piece = null)
    {
        if (piece == null)
        {
            piece = GetEnvPiece();
        }

        TrackScript createdPiece = Instantiate(piece, envEndPoint, piece.transform.rotation);
        envEndPoint = createdPiece.endPoint.position;
        createdPiece.transform.parent = trackParent;
        BatchChildren(trackParent.gameObject);
        BatchChildren(cloudParent.gameObject);
    }

    /// <summary>
    /// Returns flat pieces while a gap is owed or a ramp intro is running. This method never clears
    /// spawningRamp, so flat pieces keep coming until other code resets it.
    /// </summary>
    TrackScript GetTrackPiece()
    {
        if (buffersNeeded > 0 || spawningRamp)
        {
            buffersNeeded--;

            if (buffersNeeded < 0) buffersNeeded = 0;

            if (spawningRamp)
            {
                rampIntroPieces--;
            }
            else
            {
                rampCountdown--;
                if (rampCountdown <= 0) rampCountdown = 120;
            }

            return flatPiece;
        }

        // The pool must not be empty. The loop always replaces this initial value.
        TrackScript piece = currentlevel.levelTrackPieces[0];
        // Makes up to 10 draws to avoid repeating the last piece's type. If all 10 match, the
        // tenth draw is used anyway and lastPieceType is left unchanged.
        for (int i = 0; i < 10; i++)
        {
            piece = allTrackPieces[Random.Range(0, allTrackPieces.Count)];
            if (lastPieceType != piece.Type)
            {
                lastPieceType = piece.Type;
                break;
            }
        }
            
        buffersNeeded = piece.buffersNeeded;
            
        return piece;
    }

    TrackScript GetEnvPiece()
    {
        return currentlevel.environment;
    }

    public void SpawnRampWithIntro()
    {
        currentRampSpawned = false;
        spawningRamp = true;
        rampIntroPieces = 5;
    }

    string previousCoinShapeName;
    public void GenerateCoinJump()
    {
        StartCoroutine(CoinJumpSequence());
    }

    /// <summary>
    /// Simulates the player's jump with the physics fixed timestep and places coins along the
    /// predicted path. It is separate from the real body and does 10 steps per frame, so the coins
    /// appear over several frames.
    /// </summary>
    IEnumerator CoinJumpSequence()
    {
        bool simulating = true;
        float fixedDelta = Time.fixedDeltaTime;
        Vector3 startPos = The.player.transform.position;
        Vector3 startSpeed = The.player.rb.velocity;
        // Caps the upward speed at maxJumpSpeed so the predicted arc isn't higher than the player
        // can reach.
        startSpeed.y = Mathf.Min(startSpeed.y, The.player.maxJumpSpeed);

        Vector3 myPos = startPos;
        Vector3 mySpeed = startSpeed;

        //CalculateMaxheight
        Vector3 tempPos = myPos;
        Vector3 tempSpeed = mySpeed;

        // Integrates until the vertical speed stops rising to find the apex. If the player is
        // already falling, maxHeight stays at the starting height.
        while (tempSpeed.y > 0) {
            tempSpeed += Physics.gravity * fixedDelta;
            tempPos += tempSpeed * fixedDelta;
        }

        float maxHeight = tempPos.y;

        myPos = startPos;
        mySpeed = startSpeed;

        Vector3 limitPos = myPos;
        int limitAmount = 0;
        float halfTrackWidth = Var.trackWidth * 0.5f;
        bool isOffset = Rand.Bool(0.5f);
        bool isGenerated = false;

        while (simulating) {
            for (int i = 0; i < 10; i++) {
                mySpeed += Physics.gravity * fixedDelta;

                // Pushes the simulated path back toward the track when it leaves the half-width,
                // at 25 units per second squared.
                if (myPos.x < -halfTrackWidth) mySpeed.x += 25 * fixedDelta;
                if (myPos.x > halfTrackWidth) mySpeed.x -= 25 * fixedDelta;

                myPos += mySpeed * fixedDelta;

                // Happens once per jump, near the apex of a jump that peaks above 35: the chosen
                // shape's child offsets are stamped around the current point.
                if (maxHeight > 35 && mySpeed.y < 10 && !isGenerated) {
                    isGenerated = true;
                    CoinSpawner shape = null;

                    // Picks again until the shape differs from the previous jump's; a single shape
                    // is used every time.
                    while (shape == null) {
                        shape = coinShapes[Random.Range(0, coinShapes.Length)];
                        if (previousCoinShapeName == shape.name && coinShapes.Length > 1) { // prevent same shape
                            shape = null;
                        }
                    }

                    previousCoinShapeName = shape.name;
                    foreach (Transform coinPosition in shape.transform) {
                        Instantiate(The.generateTrack.coinPrefab, myPos + coinPosition.localPosition, Quaternion.identity);
                    }
                }

                // At most 20 trail coins, each more than 4 units from the previous one. The first
                // one must be 4 units from the take-off point. If isOffset is true (a 50% chance),
                // trail coins are only placed on the way down.
                if (limitAmount < 20) {
                    if ((myPos.y > 24 && mySpeed.y > 0) || myPos.y > 2) {
                        if (Vector3.Distance(myPos, limitPos) > 4) {
                            if (!isOffset || (isOffset && myPos.y < maxHeight && mySpeed.y < 0)) {
                                limitPos = myPos;
                                Instantiate(The.generateTrack.coinPrefab, myPos, Quaternion.identity);
                                limitAmount++;
                            }
                        }
                    }
                }

                // Stops once the predicted path falls back below a height of 2.
                if (myPos.y < 2 && mySpeed.y < 0) {
                    simulating = false;
                    break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Does nothing while the camera is more than 500 units short of cloudTrigger. When it returns
    /// early for missing clouds, cloudTrigger isn't advanced, so it tries again next frame.
    /// </summary>
    void GenerateCloud()
    {
        if (The.gameCamera.transform.position.z + 500 > cloudTrigger)
        {
            if (currentlevel == null) return;
            if (currentlevel.clouds == null) return;
            if (currentlevel.clouds.Length == 0) return;

            Cloud selectedCloud = currentlevel.clouds[Random.Range(0, currentlevel.clouds.Length)];
            if (selectedCloud == null) return;

            float scale = Random.Range(0.8f, 1.2f);
            float side = 1;
            if (Random.value > 0.5f) {
                side = -1;
            }

            // These are integer Random.Range calls, so x is ±20 to 39, y is 40 to 59, and the z
            // spacing is 40 to 69.
            Cloud createdCloud = Instantiate(selectedCloud, new Vector3(Random.Range(20, 40) * side, Random.Range(40, 60), cloudTrigger), Quaternion.identity);
            createdCloud.transform.SetParent(cloudParent);
            // A negative x scale mirrors clouds placed on the left.
            createdCloud.transform.localScale = new Vector3(side, 1, 1) * scale;
            cloudTrigger += Random.Range(40, 70);
        }
    }

    /// <summary>
    /// Returns only a vertical drop that grows with z distance from the camera. For example, at a
    /// distance of 1050 with the defaults, the blend is 0.5; if the curve gives 0.5 there, the drop
    /// is -150. Distances outside 100 to 2000 clamp to the curve's ends.
    /// </summary>
    public Vector3 GetHorizonAppearPosition(Vector3 globalPos, float offset = -300, float nearDistance = 100, float farDistance = 2000)
    {
        float distance = Mathf.Abs(globalPos.z - The.gameCamera.transform.position.z);
        float blendDistance = Mathf.InverseLerp(nearDistance, farDistance, distance);
        float amount = Mathf.Lerp(0, offset, objectAppearCurve.Evaluate(blendDistance));

        return new Vector3(0, amount, 0);
    }
}
