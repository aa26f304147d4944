/*
 * Builds the world of the game scene in code through one entry point, Build, which first resets
 * its static lists and caches. It then creates scene objects and prefab roots in a fixed order,
 * because later steps read prefabs that earlier steps stored in static fields: the effects, coin,
 * lucky box, obstacle models and ramps. Every root is recorded in built, and prefab roots are also
 * recorded in prefabs. ScriptableObjects go into assets. Boxes share meshes and materials through
 * two caches keyed by shape and colour. Last, it fills null serialized fields of game scripts by
 * reflection, and only after that marks each prefab root a prefab.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The world half of the scene "Game", built in code as the engine would load it from the scene
/// file: the logic objects, the player, the camera and light, the track generator with its level
/// data and track pieces, the bot, boat, coin and effect prefabs. Every reference a scene would set
/// is set here; art is blank (plain boxes in flat colours). The canvas is built after this by
/// UiScene, which finds these objects with Object.FindObjectOfType.
/// </summary>
public static class WorldScene
{
	// Layers: the masks of GameLogic are made of these.
	public const int WaterLayer = 4;
	/// <summary>
	/// Layer 4 is the engine's built-in Water layer, and 9 to 13 are user layers. A mask is 1
	/// shifted by the layer number, so water alone is 16 and ramps alone are 512.
	/// </summary>
	public const int RampLayer = 9;
	public const int ObstacleLayer = 10;
	public const int BoatLayer = 11;
	public const int TrackSideLayer = 12;
	public const int SceneryLayer = 13;

	/// <summary> The length of a track piece along z (Var.tileLength). </summary>
	const float Tile = 28f;
	/// <summary> The width of the water of a piece; the track between its side walls is Var.trackWidth. </summary>
	const float WaterWidth = 60f;
	/// <summary> Where the first track piece starts, so the player (z 0) starts on the first piece. </summary>
	const float TrackStartZ = -20f;

	/// <summary>
	/// Every prefab root, in creation order. Build marks each one a prefab only after the whole
	/// build and the fill pass are done, so a prefab's contents are final when it is marked.
	/// </summary>
	static List<GameObject> prefabs;
	/// <summary>
	/// Every root object, scene or prefab. The fill pass walks each root together with its inactive
	/// children, so nodes made under a root need no entry of their own.
	/// </summary>
	static List<GameObject> built;
	/// <summary>
	/// The ScriptableObjects made here, which are the missions and the levels. They are not
	/// GameObjects, so the fill pass walks them separately.
	/// </summary>
	static List<ScriptableObject> assets;
	/// <summary>
	/// Cache of box meshes keyed by centre and size. Equal boxes share one Mesh, so a level's
	/// obstacle meshes are the very meshes of the obstacle model prefabs.
	/// </summary>
	static Dictionary<string, Mesh> meshes;
	/// <summary>
	/// Cache of flat materials keyed by exact colour. Every box of one colour shares a material, so
	/// changing one such material at run time changes every box that uses it.
	/// </summary>
	static Dictionary<Color, Material> materials;
	/// <summary>
	/// The shader behind every flat material. It is looked up once per build, before any Mat call.
	/// </summary>
	static Shader standardShader;

	// Prefabs that several parts use.
	static GameEffect smallSplash, perfectSplash, bigSplash, unsinkEffect, explosion, smoke, coinCollect, luckyCollect;
	/// <summary>
	/// Effect and model prefabs handed between build steps. An early step sets each one and later
	/// steps read it, so reordering the steps in Build leaves the later readers with null.
	/// </summary>
	static GameEffect levelUpEffect, challengeEffect, finishEffect;
	static FrontWaveEffect frontWave;
	static CoinItem coinPrefab;
	static GameObject luckyBoxModel;
	static GameObject buoyModel, smallBuoyModel, barrelModel;
	static JumpRamp smallRamp, bigRamp;
	/// <summary>
	/// One 4×4 texture shared by every blank sprite, every flat material and each skin's active and
	/// disabled texture.
	/// </summary>
	static Texture2D blankTexture;

	/// <summary>
	/// Every static list and cache is reset first. A second call therefore builds a full new world
	/// that shares no mesh or material with the first, while the objects of the first call stay
	/// where they are.
	/// </summary>
	public static void Build()
	{
		prefabs = new List<GameObject>();
		built = new List<GameObject>();
		assets = new List<ScriptableObject>();
		meshes = new Dictionary<string, Mesh>();
		materials = new Dictionary<Color, Material>();
		standardShader = Shader.Find("Standard");
		blankTexture = new Texture2D(4, 4);
		blankTexture.name = "Blank";


		// GameLogic comes first: its Awake loads the save, which the other Awakes read.
		GameLogic gameLogic = SceneObject("GameLogic").AddComponent<GameLogic>();
		SceneObject("The").AddComponent<The>();
		BuildSound();
		BuildResources();
		SceneObject("Purchaser").AddComponent<Purchaser>();
		SceneObject("Challenges").AddComponent<Challenges>();
		SceneObject("OfflineBonus").AddComponent<OfflineBonus>();
		SceneObject("CurvedWorld").AddComponent<CurvedWorld>().curvature = 0.0003f;
		BuildSunlight();
		GameCamera gameCamera = BuildCamera();

		// BuildEffects fills the static effect fields read by later steps: the coin takes
		// coinCollect, every pawn takes the splashes and the bow wave, and the track takes the
		// explosion and smoke. It must therefore run before BuildItems, BuildPlayer, the bot
		// prefab and BuildTrack.
		BuildEffects();
		gameCamera.levelUpEffect = levelUpEffect;
		gameCamera.challengeCompleteEffect = challengeEffect;
		gameCamera.finishlineEffect = finishEffect;
		// These three steps make the coin and lucky box, the three buoy models and the two ramp
		// prefabs. BuildTrack reads all of them while it makes its pieces, so these calls must
		// stay ahead of it.
		BuildItems();
		BuildObstacleModels();
		BuildRamps();

		// The skins go to GameLogic (the shop and the three social skins) and, through BuildTrack,
		// to every level as its racers and boss.
		ShipSkins skins = BuildShipSkins();
		gameLogic.shipSkins = skins.shop;
		gameLogic.twitterSkin = skins.twitter;
		gameLogic.instagramSkin = skins.instagram;
		gameLogic.facebookSkin = skins.facebook;
		// Water alone: 1 << 4 is 16.
		gameLogic.waterLayer = 1 << WaterLayer;
		// The water and the ramps are what a boat rides on; the rocks and buoys are solid too (the float
		// ray and the ceiling check meet them).
		gameLogic.groundLayers = (1 << WaterLayer) | (1 << RampLayer);
		// Worked masks: ground is 16 | 512 = 528, and solid adds 1 << 10 = 1024, giving 1552. The
		// boat, track side and scenery layers are in neither mask.
		gameLogic.solidLayers = (1 << WaterLayer) | (1 << RampLayer) | (1 << ObstacleLayer);
		BuildMissions(gameLogic);
		// Indexed by the flips of a jump (clamped to the last): the landing boost is value * boost * 10.
		gameLogic.perfectBoostValues = new float[] { 0f, 0.6f, 1f, 1.4f, 1.8f, 2.2f };
		// Coins for the place at the finish line, first place first.
		gameLogic.placeBonuses = new float[] { 100f, 60f, 40f, 25f, 15f, 10f };

		BuildTrack(skins);

		RacingControl racing = SceneObject("RacingControl").AddComponent<RacingControl>();
		// The racer count and lastSpawnFormFinish are passed as they stand. racerParent is an
		// empty node under RacingControl. botPrefab is the root of the Bot prefab, which sits far
		// below the world like every other prefab root.
		racing.racerCount = 4;
		racing.lastSpawnFormFinish = 6;
		racing.racerParent = Node("Racers", racing.transform, Vector3.zero).transform;
		racing.botPrefab = BuildPawnPrefab("Bot", true).gameObject;

		// The player is a scene object standing in the world from the start, while the bot exists
		// here only as a prefab. Its pawn parts read the effect prefabs, so it comes after
		// BuildEffects.
		BuildPlayer();

		GameObject promotion = SceneObject("PromotionController");
		promotion.AddComponent<KetchappPromotionController>();

		// As the engine deserializes: arrays, lists, strings and plain serializable classes are never
		// null in a loaded scene or asset.
		foreach (GameObject go in built)
		{
			// Passing true includes inactive objects. This matters here, because the low-detail
			// hull, the crash colliders, the crown, the shadow, the boost speed lines and the
			// finish-line effects are all built inactive.
			foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				FillSerialized(behaviour);
			}
		}
		// Missions and levels are not in any GameObject tree, so they get their own pass.
		foreach (ScriptableObject asset in assets)
		{
			FillSerialized(asset);
		}
		// The prefabs are marked last, after every field of their scripts has been filled.
		foreach (GameObject prefab in prefabs)
		{
			Engine.MakePrefab(prefab);
		}
	}

	// ------------------------------------------------------------------------------------------
	// Layers, sound, resources, light, camera

	static void BuildSound()
	{
		// Every clip is silent, so only names and counts differ. Clips(name, n) yields name_1 to
		// name_n, so drownSounds holds drown_1 and drown_2.
		Sound sound = SceneObject("Sound").AddComponent<Sound>();
		sound.drownSounds = Clips("drown", 2);
		sound.flips = Clips("flip", 5);
		sound.perfectSound = Clip("perfect");
		sound.waterSound = Clip("water_loop");
		sound.midAir = Clip("mid_air_loop");
		sound.upgradeSounds = Clips("upgrade", 3);
		sound.takeOff = Clip("take_off");
		sound.jumpRamp = Clip("jump_ramp");
		sound.boostStartSounds = Clips("boost_start", 4);
		sound.getCrown = Clip("get_crown");
		sound.loseCrown = Clip("lose_crown");
		sound.touchWaterSounds = Clips("touch_water", 3);
		sound.impactSounds = Clips("impact", 3);
		sound.impactOtherSounds = Clips("impact_other", 3);
		sound.crashSounds = Clips("crash", 2);
		sound.coinCollect = Clip("coin_collect");
		sound.fuelCollect = Clip("fuel_collect");
		sound.luckyFindCollect = Clip("lucky_find_collect");
		sound.challengeCompletedPopup = Clip("challenge_completed");
		sound.confettiBurst = Clip("confetti_burst");
		sound.coinExplosion = Clip("coin_explosion");
		sound.click = Clip("click");
		sound.popup = Clip("popup");
		sound.coinCount = Clip("coin_count");
		sound.socialUnlock = Clip("social_unlock");
	}

	/// <summary>
	/// The clip has 4410 samples at 44100 Hz in one channel and is not streamed, so 4410 / 44100 =
	/// 0.1 s. Each call makes a new clip, so two calls with one name give two separate clips.
	/// </summary>
	static AudioClip Clip(string name)
	{
		// A tenth of a second of silence.
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	/// <summary>
	/// Numbering starts at 1, so Clips("flip", 5) gives flip_1 to flip_5. A count of zero gives an
	/// empty array, and a negative count throws when the array is created.
	/// </summary>
	static AudioClip[] Clips(string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++)
		{
			clips[i] = Clip(name + "_" + (i + 1));
		}
		return clips;
	}

	static void BuildResources()
	{
		ResourceManager resources = SceneObject("ResourceManager").AddComponent<ResourceManager>();
		resources.sprites = new ResourceManager.Sprites();
		resources.sprites.facebookIcon = BlankSprite("facebook_icon");
		resources.sprites.facebookButtonIcon = BlankSprite("facebook_button_icon");
		resources.sprites.instagramIcon = BlankSprite("instagram_icon");
		resources.sprites.instagramButtonIcon = BlankSprite("instagram_button_icon");
		resources.sprites.twitterIcon = BlankSprite("twitter_icon");
		resources.sprites.twitterButtonIcon = BlankSprite("twitter_button_icon");
		resources.sprites.rateIcon = BlankSprite("rate_icon");
		resources.sprites.rateButtonIcon = BlankSprite("rate_button_icon");
		resources.sprites.gemIcon = BlankSprite("gem_icon");
		resources.sprites.coinIcon = BlankSprite("coin_icon");
		resources.sprites.buttonGreen = BlankSprite("button_green");
		resources.sprites.buttonGreenPressed = BlankSprite("button_green_pressed");
		resources.sprites.buttonBlue = BlankSprite("button_blue");
		resources.sprites.buttonBluePressed = BlankSprite("button_blue_pressed");
		resources.shaders = new ResourceManager.Shaders();
		// Shader.Find returns null for a shader the build does not include, so either field can
		// end up null.
		resources.shaders.standardOpaque = Shader.Find("Custom/StandardOpaque");
		resources.shaders.standardTransparent = Shader.Find("Custom/StandardTransparent");
		List<ResourceManager.BoatPowerDetails> powers = new List<ResourceManager.BoatPowerDetails>();
		// One details entry is made per value of BoatPower.Type, in the order Enum.GetValues
		// returns (by underlying value). The icon name is the lower-cased value, so Unsinkable
		// gets power_unsinkable.
		foreach (BoatPower.Type type in Enum.GetValues(typeof(BoatPower.Type)))
		{
			ResourceManager.BoatPowerDetails details = new ResourceManager.BoatPowerDetails();
			details.Name = type.ToString();
			details.powerType = type;
			details.icon = BlankSprite("power_" + type.ToString().ToLowerInvariant());
			powers.Add(details);
		}
		resources.powers = powers.ToArray();
	}

	static Sprite BlankSprite(string name)
	{
		// Every sprite views the whole shared blank texture, the full 4×4 rect with its pivot in
		// the middle. Only the name tells one sprite from another.
		Sprite sprite = Sprite.Create(blankTexture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	static void BuildSunlight()
	{
		GameObject sun = SceneObject("Sunlight");
		// The light is pitched 50° down and turned 30° to the left, so it falls forward, downward
		// and across the track.
		sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		Light light = sun.AddComponent<Light>();
		light.color = new Color(1f, 0.96f, 0.88f);
		light.intensity = 1.1f;
		sun.AddComponent<Sunlight>();
	}

	static GameCamera BuildCamera()
	{
		GameObject camObject = SceneObject("Main Camera");
		camObject.tag = "MainCamera";
		// The camera starts 5 above and 10 behind the player's start at the origin, looking 22°
		// down.
		camObject.transform.position = new Vector3(0f, 5f, -10f);
		camObject.transform.rotation = Quaternion.Euler(22f, -6f, -2f);
		Camera cam = camObject.AddComponent<Camera>();
		cam.fieldOfView = 60f;
		cam.nearClipPlane = 0.3f;
		// A far plane of 1000 keeps the sky box, 900 in front of the camera, inside the view.
		cam.farClipPlane = 1000f;
		cam.backgroundColor = new Color(0.62f, 0.85f, 1f);
		camObject.AddComponent<AudioListener>();

		// The sky: a quad far behind everything, its material carries the top colour.
		GameObject sky = Visual("Background", camObject.transform, new Vector3(0f, 0f, 900f), new Vector3(2000f, 1200f, 1f), new Color(0.3f, 0.6f, 1f));
		Background background = sky.AddComponent<Background>();
		background.cam = cam;
		// Visual gave the sky the cached flat material of its colour. That material is replaced on
		// the renderer rather than edited, so other boxes of the same colour keep it. The sky
		// material is its own instance, and Background gets that same instance as skyGradient.
		Material skyMaterial = new Material(Shader.Find("Custom/SkyGradient"));
		skyMaterial.name = "SkyGradient";
		skyMaterial.color = new Color(0.3f, 0.6f, 1f);
		sky.GetComponent<MeshRenderer>().sharedMaterial = skyMaterial;
		background.skyGradient = skyMaterial;

		GameCamera gameCamera = camObject.AddComponent<GameCamera>();
		// The curve rises from 0 to 1 over the first quarter of its range and stays at 1 after
		// that.
		gameCamera.speedUpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(1f, 1f));
		gameCamera.horizonDistance = 5f;
		// Three boost levels, each with as many speed-line systems as its level number: one, two
		// and three.
		gameCamera.boostEffect1 = BoostEffect("BoostEffect1", camObject.transform, 1);
		gameCamera.boostEffect2 = BoostEffect("BoostEffect2", camObject.transform, 2);
		gameCamera.boostEffect3 = BoostEffect("BoostEffect3", camObject.transform, 3);
		return gameCamera;
	}

	static Transform BoostEffect(string name, Transform cam, int level)
	{
		// The holder sits 3 units in front of the camera. It is turned off after its lines are
		// made, so none of its looping, play-on-awake systems run at start.
		GameObject effect = Node(name, cam, new Vector3(0f, 0f, 3f));
		for (int i = 0; i < level; i++)
		{
			Particles("SpeedLines" + (i + 1), effect.transform, Vector3.zero, true, true, 1f);
		}
		effect.SetActive(false);
		return effect.transform;
	}

	// ------------------------------------------------------------------------------------------
	// Effects and items

	static void BuildEffects()
	{
		// Effect(name, systems, duration) builds a one-shot prefab. For example, SmallSplash gets
		// one 0.4 s system whose particles live 0.4 s. Explosion gets three 1.2 s systems, whose
		// particle lifetime Particles caps at 0.5 s.
		smallSplash = Effect("SmallSplash", 1, 0.4f);
		perfectSplash = Effect("PerfectSplash", 2, 0.8f);
		bigSplash = Effect("BigSplash", 2, 1.2f);
		unsinkEffect = Effect("UnsinkParticles", 2, 1f);
		explosion = Effect("Explosion", 3, 1.2f);
		smoke = Effect("SmokeEffect", 1, 2f);
		coinCollect = Effect("CoinCollectEffect", 1, 0.4f);
		luckyCollect = Effect("LuckyFindCollectEffect", 2, 1f);
		levelUpEffect = Effect("LevelUpEffect", 2, 1.5f);
		challengeEffect = Effect("ChallengeCompleteEffect", 2, 1.5f);
		finishEffect = Effect("FinishlineEffect", 2, 1.5f);

		// The bow wave: its three systems play from the start, the boat raises their emission.
		GameObject wave = PrefabRoot("FrontWaveParticles", true);
		// Like the one-shot effects, the wave is kept at the origin. Its three systems loop, where
		// the one-shot systems do not.
		frontWave = wave.AddComponent<FrontWaveEffect>();
		frontWave.leftParticles = Particles("Left", wave.transform, new Vector3(-0.4f, 0f, 1f), true, true, 1f);
		frontWave.rightParticles = Particles("Right", wave.transform, new Vector3(0.4f, 0f, 1f), true, true, 1f);
		frontWave.middleParticles = Particles("Middle", wave.transform, new Vector3(0f, 0f, 1.2f), true, true, 1f);
		// The same three systems are listed again in particleSystems, so the named fields and the
		// array reach the same objects.
		frontWave.particleSystems = new ParticleSystem[] { frontWave.leftParticles, frontWave.rightParticles, frontWave.middleParticles };
	}

	/// <summary> A one-shot effect prefab: its systems play once on creation, then it removes itself. </summary>
	static GameEffect Effect(string name, int systems, float duration)
	{
		// Kept at the origin (atOrigin) for the reason given in PrefabRoot.
		GameObject root = PrefabRoot(name, true);
		GameEffect effect = root.AddComponent<GameEffect>();
		effect.particleSystems = new ParticleSystem[systems];
		for (int i = 0; i < systems; i++)
		{
			// Each system is its own child, named Particles1, Particles2 and so on. Play on awake
			// is on and looping is off.
			effect.particleSystems[i] = Particles("Particles" + (i + 1), root.transform, Vector3.zero, true, false, duration);
		}
		return effect;
	}

	static void BuildItems()
	{
		// The coin prefab is a plain root turned into a coin. Coins on track pieces are built the
		// same way by CoinLine in place, not copied from this prefab.
		GameObject coin = PrefabRoot("Coin");
		coinPrefab = MakeCoin(coin);

		// The lucky-find box model that MysteryBox puts under itself.
		luckyBoxModel = PrefabRoot("LuckyBoxModel");
		// The box spans y 0 to 1.2 and the ribbon sits on top of it. Each MysteryBox on a piece
		// gets this prefab as its boxObject.
		Visual("Box", luckyBoxModel.transform, new Vector3(0f, 0.6f, 0f), new Vector3(1.2f, 1.2f, 1.2f), new Color(0.85f, 0.35f, 0.9f));
		Visual("Ribbon", luckyBoxModel.transform, new Vector3(0f, 1.25f, 0f), new Vector3(0.3f, 0.2f, 1.3f), new Color(1f, 0.85f, 0.2f));
	}

	/// <summary> Makes go a coin: collected by the player within its radius. </summary>
	static CoinItem MakeCoin(GameObject go)
	{
		// The model is a child of GraphicsHolder, which CoinItem receives as graphicsHolder. The
		// coin's root itself carries no mesh.
		GameObject holder = Node("GraphicsHolder", go.transform, Vector3.zero);
		GameObject model = Visual("Model", holder.transform, Vector3.zero, new Vector3(0.8f, 0.8f, 0.15f), new Color(1f, 0.8f, 0.1f));
		CoinItem coin = go.AddComponent<CoinItem>();
		coin.radius = 1.6f;
		coin.collectEffect = coinCollect;
		coin.graphicsHolder = holder.transform;
		coin.filter = model.GetComponent<MeshFilter>();
		// High detail is the model's own 0.8 × 0.8 × 0.15 box, and low detail is a thinner 0.05
		// box. Because of the mesh cache, every coin shares these two meshes.
		coin.highDetailMesh = coin.filter.sharedMesh;
		coin.lowDetailMesh = BoxMesh(Vector3.zero, new Vector3(0.8f, 0.8f, 0.05f));
		return coin;
	}

	static void BuildObstacleModels()
	{
		// Names matter: Obstacle.GetMesh picks the level's mesh by them.
		buoyModel = ObstacleModel("Big Buoy 1", new Vector3(2f, 3f, 2f), new Color(1f, 0.3f, 0.2f));
		// Their boxes equal the level meshes. 2 × 3 × 2 with centre y 0.75 is Level's bigBouy, 1.6
		// × 2.2 × 1.6 with centre 0.55 is its barrel, and 1.2 × 2 × 1.2 with centre 0.5 matches
		// both small buoys. The cache therefore returns the same Mesh objects to both places.
		barrelModel = ObstacleModel("Big Bouy 2", new Vector3(1.6f, 2.2f, 1.6f), new Color(0.6f, 0.4f, 0.2f));
		smallBuoyModel = ObstacleModel("Small Bouy 1", new Vector3(1.2f, 2f, 1.2f), new Color(1f, 0.85f, 0.1f));
	}

	/// <summary> A floating obstacle that pushes a boat aside (tag "Obstacle"); half of it is under water. </summary>
	static GameObject ObstacleModel(string name, Vector3 size, Color color)
	{
		GameObject root = PrefabRoot(name);
		root.layer = ObstacleLayer;
		root.tag = "Obstacle";
		BoxCollider box = root.AddComponent<BoxCollider>();
		// The centre sits at a quarter of the height. For the big buoy, 3 high, the box spans y
		// −0.75 to 2.25 about the root, and the mesh uses the same box.
		box.center = new Vector3(0f, size.y * 0.25f, 0f);
		box.size = size;
		MeshFilter filter = root.AddComponent<MeshFilter>();
		filter.sharedMesh = BoxMesh(box.center, size);
		root.AddComponent<MeshRenderer>().sharedMaterial = Mat(color);
		root.AddComponent<Animator>();
		return root;
	}

	static void BuildRamps()
	{
		// The small ramp is 8 wide and 8 long; the big ramp is 10 by 10.
		smallRamp = RampPrefab("SmallRamp", 8f, 8f);
		bigRamp = RampPrefab("BigRamp", 10f, 10f);
	}

	/// <summary>
	/// A ramp prefab: a box whose top face starts at the object's origin and runs length forward. The
	/// spawner (or the piece) gives it its upward tilt; the direction child points up the ramp.
	/// </summary>
	static JumpRamp RampPrefab(string name, float width, float length)
	{
		GameObject root = PrefabRoot(name);
		return MakeRamp(root, width, length);
	}

	static JumpRamp MakeRamp(GameObject root, float width, float length)
	{
		root.layer = RampLayer;
		BoxCollider box = root.AddComponent<BoxCollider>();
		// The box is 1 high, centred half a unit down and half the length forward. Its top face
		// therefore lies at y 0 from z 0 to z = length. The mesh uses the same box, so art and
		// collider match.
		box.center = new Vector3(0f, -0.5f, length * 0.5f);
		box.size = new Vector3(width, 1f, length);
		root.AddComponent<MeshFilter>().sharedMesh = BoxMesh(box.center, box.size);
		root.AddComponent<MeshRenderer>().sharedMaterial = Mat(new Color(0.95f, 0.55f, 0.15f));
		Transform direction = Node("Direction", root.transform, Vector3.zero).transform;
		// EndPoint marks the far edge of the top face. Direction sits at the origin, so its
		// forward follows whatever tilt the spawner gives the root.
		Transform end = Node("EndPoint", root.transform, new Vector3(0f, 0f, length)).transform;
		MeshRenderer[] arrows = new MeshRenderer[2];
		for (int i = 0; i < arrows.Length; i++)
		{
			// Arrows sit at 30% and 70% of the length, 0.02 above the top face. On the 8-long ramp
			// that is z 2.4 and 5.6; on the 10-long one, z 3 and 7.
			GameObject arrow = Visual("Arrow" + (i + 1), root.transform, new Vector3(0f, 0.02f, length * (0.3f + 0.4f * i)), new Vector3(1.5f, 0.02f, 1.5f), Color.white);
			arrows[i] = arrow.GetComponent<MeshRenderer>();
		}
		JumpRamp ramp = root.AddComponent<JumpRamp>();
		ramp.direction = direction;
		ramp.endPoint = end;
		ramp.width = width;
		ramp.arrowColor = Color.white;
		ramp.arrows = arrows;
		return ramp;
	}

	// ------------------------------------------------------------------------------------------
	// Boats

	class ShipSkins
	{
		/// <summary>
		/// The full shop in sale order, social and challenge boats included. The three social skins
		/// are also kept alone so GameLogic can be handed each of them.
		/// </summary>
		public ShipSkin[] shop;
		public ShipSkin twitter, instagram, facebook;
		/// <summary>
		/// Racers and boss go to every level. The boss is built as a prefab like the others but is
		/// never added to the shop.
		/// </summary>
		public ShipSkin[] racers;
		public ShipSkin boss;
	}

	static ShipSkins BuildShipSkins()
	{
		ShipSkins skins = new ShipSkins();
		List<ShipSkin> shop = new List<ShipSkin>();

		// Shop order is the order of the Add calls. The plain boats differ only in price, size and
		// colour.
		ShipSkin jetski = Skin("Jetski4", "Jet Ski", "Small, quick and cheerful.", 0, ShipSkin.size.small, new Color(0.2f, 0.7f, 1f));
		shop.Add(jetski);
		ShipSkin speedboat = Skin("Speedboat", "Speedboat", "A classic racer.", 60, ShipSkin.size.regular, new Color(0.95f, 0.2f, 0.25f));
		shop.Add(speedboat);
		ShipSkin hovercraft = Skin("Hovercraft", "Hovercraft", "Rides on a cushion of air.", 120, ShipSkin.size.regular, new Color(0.3f, 0.9f, 0.4f));
		// Fans, powers and flags are set after Skin returns, replacing the empty fans array or
		// adding to the empty powers list that Skin gave. Transform.Find looks for HighDetail by
		// name among the root's direct children, where Skin put it.
		hovercraft.fans = new Transform[] { Node("Fan", hovercraft.transform.Find("HighDetail"), new Vector3(0f, 1f, -1f)).transform };
		hovercraft.fanAxis = ShipSkin.AxisType.Z;
		shop.Add(hovercraft);
		ShipSkin sailing = Skin("SailingBoat", "Sailing Boat", "Wind in the sails.", 180, ShipSkin.size.large, new Color(0.95f, 0.95f, 0.9f));
		shop.Add(sailing);
		ShipSkin tugboat = Skin("Tugboat", "Tugboat", "Small but stubborn.", 240, ShipSkin.size.large, new Color(0.9f, 0.6f, 0.2f));
		shop.Add(tugboat);

		// Boats with powers: each can be tried for an ad.
		ShipSkin submarine = Skin("Submarine", "Submarine", "Never sinks.", 300, ShipSkin.size.regular, new Color(1f, 0.9f, 0.2f));
		submarine.powers.Add(Power(BoatPower.Type.Unsinkable, BoatPower.ValueModifier.Set, 1f));
		submarine.canTry = true;
		shop.Add(submarine);
		ShipSkin rocket = Skin("RocketBoat", "Rocket Boat", "Flips faster, lands harder.", 350, ShipSkin.size.regular, new Color(0.6f, 0.6f, 0.65f));
		// Rocket Boat carries two powers, kept in the order they are added.
		rocket.powers.Add(Power(BoatPower.Type.Boost, BoatPower.ValueModifier.Multiply, 1.5f));
		rocket.powers.Add(Power(BoatPower.Type.SpinSpeed, BoatPower.ValueModifier.Multiply, 1.3f));
		rocket.canTry = true;
		shop.Add(rocket);
		ShipSkin magnet = Skin("MagnetBoat", "Magnet Boat", "Pulls coins in.", 400, ShipSkin.size.regular, new Color(0.8f, 0.1f, 0.1f));
		magnet.powers.Add(Power(BoatPower.Type.CoinMagnet, BoatPower.ValueModifier.Set, 12f));
		magnet.canTry = true;
		shop.Add(magnet);
		ShipSkin dragster = Skin("Dragster", "Dragster", "Leaves the start line first.", 450, ShipSkin.size.regular, new Color(0.1f, 0.1f, 0.1f));
		dragster.powers.Add(Power(BoatPower.Type.HeadStart, BoatPower.ValueModifier.Set, 45f));
		dragster.canTry = true;
		shop.Add(dragster);

		// Sold for money, through billing (the store's card sells only the boat named "Duck" so).
		ShipSkin ducky = Skin("Duck", "Lucky Duck", "Finds lucky boxes more often.", 500, ShipSkin.size.small, new Color(1f, 0.85f, 0f));
		ducky.powers.Add(Power(BoatPower.Type.LuckyFind, BoatPower.ValueModifier.Set, 1f));
		ducky.powers.Add(Power(BoatPower.Type.Coins, BoatPower.ValueModifier.Multiply, 1.5f));
		ducky.buyForRealCurrency = true;
		ducky.androidPurchaseString = "boat.luckyduck";
		ducky.iosPurchaseString = "boat.luckyduck";
		shop.Add(ducky);

		// Unlocked by following.
		skins.twitter = Skin("TwitterBoat", "Bird Boat", "Follow us to unlock.", 0, ShipSkin.size.small, new Color(0.3f, 0.7f, 1f));
		// Price 0 with a challenge type. Each of the three is in the shop and is also handed to
		// GameLogic on its own field.
		skins.twitter.challengeType = ChallengeType.Twitter;
		shop.Add(skins.twitter);
		skins.instagram = Skin("InstagramBoat", "Snap Boat", "Follow us to unlock.", 0, ShipSkin.size.small, new Color(0.9f, 0.3f, 0.6f));
		skins.instagram.challengeType = ChallengeType.Instagram;
		shop.Add(skins.instagram);
		skins.facebook = Skin("FacebookBoat", "Like Boat", "Like us to unlock.", 0, ShipSkin.size.small, new Color(0.25f, 0.35f, 0.75f));
		skins.facebook.challengeType = ChallengeType.Facebook;
		shop.Add(skins.facebook);

		// Unlocked by challenges (or bought with gems).
		ShipSkin champion = Skin("ChampionBoat", "Champion", "Win 3 races.", 600, ShipSkin.size.regular, new Color(1f, 0.75f, 0.1f));
		champion.challengeType = ChallengeType.Wins;
		// challengeValue is the count the challenge must reach: 3 wins here, 50 flips, 3 days and
		// 2 lucky boxes below.
		champion.challengeValue = 3;
		shop.Add(champion);
		ShipSkin flipper = Skin("FlipperBoat", "Flipper", "Flip 50 times.", 600, ShipSkin.size.regular, new Color(0.2f, 0.8f, 0.8f));
		flipper.challengeType = ChallengeType.TotalFlips;
		flipper.challengeValue = 50;
		shop.Add(flipper);
		ShipSkin loyal = Skin("OldFriend", "Old Friend", "Play 3 days in a row.", 700, ShipSkin.size.large, new Color(0.55f, 0.35f, 0.2f));
		loyal.challengeType = ChallengeType.PlayDaysInARow;
		loyal.challengeValue = 3;
		shop.Add(loyal);
		ShipSkin ghost = Skin("GhostShip", "Ghost Ship", "Find 2 lucky boxes.", 999, ShipSkin.size.huge, new Color(0.8f, 0.9f, 0.95f));
		ghost.challengeType = ChallengeType.CollectXLuckyFinds;
		ghost.challengeValue = 2;
		// Marked secret, but still an entry of the shop array.
		ghost.isSecret = true;
		shop.Add(ghost);

		// ToArray fixes the shop at the 17 boats added above.
		skins.shop = shop.ToArray();
		// Bots pick among these; six, so a pick is always left beside the four last picks and the
		// player's boat.
		skins.racers = new ShipSkin[] { jetski, speedboat, hovercraft, sailing, tugboat, flipper };
		// The boss uses the huge scale, 1.4, and stays out of the shop array.
		skins.boss = Skin("PirateShip", "Pirate Ship", "The boss of the bay.", 0, ShipSkin.size.huge, new Color(0.25f, 0.2f, 0.2f));
		return skins;
	}

	static BoatPower Power(BoatPower.Type type, BoatPower.ValueModifier modifier, float value)
	{
		BoatPower power = new BoatPower();
		power.type = type;
		power.valueModifier = modifier;
		power.value = value;
		// The name mirrors the type, so a Boost power is named Boost.
		power.Name = type.ToString();
		return power;
	}

	/// <summary>
	/// A boat prefab: the hull in high and low detail, its front and back (where the wake starts), a
	/// collider set for crashes (off until then) and the animator the pawn drives.
	/// </summary>
	static ShipSkin Skin(string name, string title, string description, int price, ShipSkin.size size, Color color)
	{
		GameObject root = PrefabRoot(name);
		// Scale by size is small 0.8, regular 1, large 1.2, and any other size (huge) 1.4. The
		// hull box is 1.1 × 0.6 × 2.4 times that, so a large boat is 1.32 × 0.72 × 2.88.
		float scale = size == ShipSkin.size.small ? 0.8f : size == ShipSkin.size.regular ? 1f : size == ShipSkin.size.large ? 1.2f : 1.4f;
		Vector3 hull = new Vector3(1.1f, 0.6f, 2.4f) * scale;

		GameObject high = Node("HighDetail", root.transform, Vector3.zero);
		Visual("Hull", high.transform, new Vector3(0f, 0.1f, 0f), hull, color);
		// The deck sits on the hull, back from the centre. For a regular boat it is at y 0.46 (0.1
		// + 0.6 × 0.6) and z −0.36, and is 0.66 wide, 0.3 high and 0.84 long.
		Visual("Deck", high.transform, new Vector3(0f, 0.1f + hull.y * 0.6f, -hull.z * 0.15f), new Vector3(hull.x * 0.6f, hull.y * 0.5f, hull.z * 0.35f), Color.white);
		// Low detail is the hull alone and starts inactive. Both holders are handed to ShipSkin
		// below as highDetailGraphics and lowDetailGraphics.
		GameObject low = Node("LowDetail", root.transform, Vector3.zero);
		Visual("Hull", low.transform, new Vector3(0f, 0.1f, 0f), hull, color);
		low.SetActive(false);

		// The crash collider has the hull's size and centre. Its holder starts inactive, so the
		// collider is off until the holder is turned on.
		GameObject colliders = Node("Colliders", root.transform, Vector3.zero);
		BoxCollider box = colliders.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.1f, 0f);
		box.size = hull;
		colliders.SetActive(false);

		ShipSkin skin = root.AddComponent<ShipSkin>();
		skin.price = price;
		skin.shipSize = size;
		// uiScale undoes the hull scale: small gives 1.25, regular 1, large about 0.833 and huge
		// about 0.714.
		skin.uiScale = 1f / scale;
		skin.shipTitle = title;
		skin.shipDescription = description;
		// Front and Back sit at 45% of the hull length each way, ±1.08 for a regular boat and
		// ±1.296 for a large one. Both are scaled like the hull.
		skin.front = Node("Front", root.transform, new Vector3(0f, 0f, hull.z * 0.45f)).transform;
		skin.back = Node("Back", root.transform, new Vector3(0f, 0f, -hull.z * 0.45f)).transform;
		skin.back.localScale = Vector3.one * scale;
		skin.front.localScale = Vector3.one * scale;
		// The front corners sit at 40% of the hull width and length, which for a regular boat is x
		// ±0.44 and z 0.96.
		skin.frontLeft = Node("FrontLeft", root.transform, new Vector3(-hull.x * 0.4f, 0f, hull.z * 0.4f)).transform;
		skin.frontRight = Node("FrontRight", root.transform, new Vector3(hull.x * 0.4f, 0f, hull.z * 0.4f)).transform;
		skin.graphicsCenter = Node("GraphicsCenter", root.transform, new Vector3(0f, hull.y * 0.5f, 0f)).transform;
		skin.highDetailGraphics = high.transform;
		skin.lowDetailGraphics = low.transform;
		skin.yOffset = 0f;
		skin.bobFactor = 1f;
		skin.uiOffset = new Vector3(0f, -0.2f, 0f);
		skin.activeTexture = blankTexture;
		skin.disabledTexture = blankTexture;
		skin.colliderHolder = colliders;
		skin.animator = root.AddComponent<Animator>();
		// Empty arrays and an empty list rather than null. The callers in BuildShipSkins replace
		// fans and add powers after this returns.
		skin.localParticles = new ParticleSystem[0];
		skin.boostParticles = new ParticleSystem[0];
		skin.specialBoostParticles = new ParticleSystem[0];
		skin.boostSounds = new AudioClip[0];
		skin.fans = new Transform[0];
		skin.powers = new List<BoatPower>();
		return skin;
	}

	// ------------------------------------------------------------------------------------------
	// Pawns: the player in the scene, the bot as a prefab

	static void BuildPlayer()
	{
		GameObject player = SceneObject("Player");
		// The player starts at the origin, half a unit up. The first track piece begins 20 units
		// behind it (TrackStartZ).
		player.transform.position = new Vector3(0f, 0.5f, 0f);
		// The cast holds because BuildPawn adds a PlayerControl whenever bot is false.
		PlayerControl control = (PlayerControl)BuildPawn(player, false);
		// A straight line from 0 to 1.
		control.pullbackCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		control.midAirSource = LoopSound("MidAirSound", player.transform);
		// The engine loop sits on the player object itself.
		AudioSource engine = player.AddComponent<AudioSource>();
		// The engine loop repeats but does not start on its own. Its GameSound starts at volume 0,
		// while the water and mid-air loops from LoopSound start at 0.5.
		engine.loop = true;
		engine.playOnAwake = false;
		GameSound engineSound = player.AddComponent<GameSound>();
		engineSound.source = engine;
		engineSound.volume = 0f;
	}

	static Pawn BuildPawnPrefab(string name, bool bot)
	{
		// A prefab root far below the world, then given every part a pawn has.
		GameObject root = PrefabRoot(name);
		return BuildPawn(root, bot);
	}

	/// <summary>
	/// The parts Pawn uses: the body (rigidbody and capsule along z), front and back points for the
	/// ground rays, the graphics holder the boat is put in, the wake and boost particles, the shadow,
	/// the crown and the sounds.
	/// </summary>
	static Pawn BuildPawn(GameObject root, bool bot)
	{
		// The layer is set first so every node made below through Node copies BoatLayer from its
		// parent. Only the player gets the Player tag.
		root.layer = BoatLayer;
		if (!bot)
		{
			root.tag = "Player";
		}
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.mass = 0.1f;
		body.drag = 0f;
		body.angularDrag = 2f;
		body.useGravity = true;
		// Only rotation about x is left free, so physics can pitch the body but never turn or roll
		// it.
		body.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
		// The capsule runs along z (direction 2), 2.4 long with radius 0.5. It spans z −1.2 to
		// 1.2, just past the Front and Back points at ±1.1.
		capsule.direction = 2;
		capsule.radius = 0.5f;
		capsule.height = 2.4f;
		capsule.center = Vector3.zero;

		Transform front = Node("Front", root.transform, new Vector3(0f, 0f, 1.1f)).transform;
		Transform back = Node("Back", root.transform, new Vector3(0f, 0f, -1.1f)).transform;
		// InfoPoint sits 1.6 above the root, the same value given as infoPointHeight below. The
		// crown and the bot's labels hang from it.
		Transform info = Node("InfoPoint", root.transform, new Vector3(0f, 1.6f, 0f)).transform;
		Transform pivot = Node("Pivot", root.transform, Vector3.zero).transform;
		Transform contents = Node("Contents", root.transform, Vector3.zero).transform;
		// GraphicsHolder is under Contents rather than the root, so moving or turning Contents
		// carries the boat graphics with it.
		Transform graphics = Node("GraphicsHolder", contents, Vector3.zero).transform;
		Transform particleSpace = Node("LocalParticleSpace", root.transform, Vector3.zero).transform;

		// The wake and sinking systems loop but do not play on awake. The boost systems neither
		// loop nor play on awake. Wake and boost hang from LocalParticleSpace, while sinking hangs
		// from the root.
		ParticleSystem backWave = Particles("BackWaveParticles", particleSpace, new Vector3(0f, 0f, -1.2f), false, true, 1f);
		ParticleSystem sinking = Particles("SinkingParticles", root.transform, Vector3.zero, false, true, 1f);
		ParticleSystem[] boost = new ParticleSystem[]
		{
			Particles("BoostParticles1", particleSpace, new Vector3(0f, 0f, -1.2f), false, false, 1f),
			Particles("BoostParticles2", particleSpace, new Vector3(0f, 0.5f, -1.2f), false, false, 1f)
		};
		ParticleSystem[] specialBoost = new ParticleSystem[]
		{
			Particles("SpecialBoostParticles", particleSpace, new Vector3(0f, 0.5f, -1.2f), false, false, 1.5f)
		};

		// A thin dark box under the hull with 0.4 alpha, inactive at start. Because the material
		// key includes alpha, it gets a material of its own, not the one opaque black uses.
		GameObject shadow = Visual("Shadow", root.transform, new Vector3(0f, -0.4f, 0f), new Vector3(1.2f, 2.6f, 0.01f), new Color(0f, 0f, 0f, 0.4f));
		shadow.SetActive(false);
		GameObject crown = Node("Crown", info, new Vector3(0f, 0.6f, 0f));
		Visual("CrownModel", crown.transform, Vector3.zero, new Vector3(0.8f, 0.5f, 0.8f), new Color(1f, 0.85f, 0.1f));
		// Pawn gets the crown's Animator, not the crown object; the object itself starts inactive.
		Animator crownAnimator = crown.AddComponent<Animator>();
		crown.SetActive(false);

		Pawn pawn;
		if (bot)
		{
			BotBoat botBoat = root.AddComponent<BotBoat>();
			// Bot only: a position label with two black copies behind it, 0.01 and 0.02 further
			// along z, to serve as an outline.
			botBoat.positionText = Label("PositionText", info, Vector3.zero, Color.white);
			botBoat.positionTextOutline = Label("PositionTextOutline", botBoat.positionText.transform, new Vector3(0f, 0f, 0.01f), Color.black);
			botBoat.positionTextOutline2 = Label("PositionTextOutline2", botBoat.positionText.transform, new Vector3(0f, 0f, 0.02f), Color.black);
			// Bots get a lower base fast speed than the player (38 against 44) and half the
			// particle amount below.
			botBoat.baseFastSpeed = 38f;
			pawn = botBoat;
		}
		else
		{
			PlayerControl player = root.AddComponent<PlayerControl>();
			player.baseFastSpeed = 44f;
			pawn = player;
		}
		pawn.front = front;
		pawn.back = back;
		pawn.infoPoint = info;
		pawn.infoPointHeight = 1.6f;
		pawn.pivot = pivot;
		pawn.contents = contents;
		pawn.graphicsHolder = graphics;
		pawn.localParticleSpace = particleSpace;
		pawn.particleAmount = bot ? 0.5f : 1f;
		pawn.shadow = shadow.GetComponent<MeshRenderer>();
		pawn.sinkingParticles = sinking;
		pawn.backWaveParticles = backWave;
		pawn.boostParticles = boost;
		pawn.specialBoostParticles = specialBoost;
		pawn.frontWaveParticlesPrefab = frontWave;
		pawn.smallSplashPrefab = smallSplash;
		pawn.perfectSplashPrefab = perfectSplash;
		pawn.bigSplashPrefab = bigSplash;
		pawn.unsinkParticlesPrefab = unsinkEffect;
		pawn.crown = crownAnimator;
		// The water loop sits on a child of every pawn. The player also gets its mid-air and
		// engine loops in BuildPlayer.
		pawn.waterSource = LoopSound("WaterSound", root.transform);
		return pawn;
	}

	static GameSound LoopSound(string name, Transform parent)
	{
		// A looping source that does not play on awake, wrapped in a GameSound at half volume.
		GameObject go = Node(name, parent, Vector3.zero);
		AudioSource source = go.AddComponent<AudioSource>();
		source.loop = true;
		source.playOnAwake = false;
		GameSound sound = go.AddComponent<GameSound>();
		sound.source = source;
		sound.volume = 0.5f;
		return sound;
	}

	static TextMesh Label(string name, Transform parent, Vector3 position, Color color)
	{
		GameObject go = Node(name, parent, position);
		TextMesh text = go.AddComponent<TextMesh>();
		text.color = color;
		return text;
	}

	// ------------------------------------------------------------------------------------------
	// Missions

	static void BuildMissions(GameLogic gameLogic)
	{
		// Three tiers of four missions each. Every mission is an asset, so it also goes through
		// the fill pass. Easy_Flips asks for 5 flips and pays 5, and rewards grow to 10, 20 and 25
		// in the harder tiers.
		gameLogic.easyMissions = new MissionData[]
		{
			Mission("Easy_Flips", ChallengeType.TotalFlips, 5, 5),
			Mission("Easy_Jumps", ChallengeType.Jumps, 3, 5),
			Mission("Easy_CoinsOnTrack", ChallengeType.CoinsOnTrack, 20, 5),
			Mission("Easy_Finish", ChallengeType.ReachFinishXTimes, 1, 5),
		};
		gameLogic.mediumMissions = new MissionData[]
		{
			Mission("Medium_DoubleFlips", ChallengeType.DoubleFlips, 2, 10),
			Mission("Medium_Overtakes", ChallengeType.OvertakeOpponents, 5, 10),
			Mission("Medium_CoinsFromFlips", ChallengeType.CoinsFromFlips, 100, 10),
			Mission("Medium_RampJumps", ChallengeType.RampJumps, 3, 10),
		};
		gameLogic.hardMissions = new MissionData[]
		{
			Mission("Hard_Wins", ChallengeType.Wins, 2, 20),
			Mission("Hard_TripleFlips", ChallengeType.TripleFlips, 1, 20),
			Mission("Hard_Crowns", ChallengeType.GetCrownsXTimes, 3, 20),
			Mission("Hard_LuckyFinds", ChallengeType.CollectXLuckyFinds, 1, 25),
		};
	}

	static MissionData Mission(string name, ChallengeType type, float goal, int reward)
	{
		// The goal is stored as a float in challangeCompleteValue, even where it is a count.
		MissionData mission = ScriptableObject.CreateInstance<MissionData>();
		mission.name = name;
		mission.misionType = type;
		mission.challangeCompleteValue = goal;
		mission.reward = reward;
		assets.Add(mission);
		return mission;
	}

	// ------------------------------------------------------------------------------------------
	// The track

	class Pieces
	{
		/// <summary>
		/// One field per piece prefab. BuildPieces fills them, and BuildTrack hands them out to the
		/// generator, the levels and the tutorial.
		/// </summary>
		public TrackScript flat, coins, wave, doubleWave, simpleJump, rampSmall, rampBig, coinRamp;
		public TrackScript buoys, obstacleLeft, obstacleRight, obstacleMiddle, finish;
		public TrackScript tutorialCoinsL, tutorialCoinsR, tutorialLeft, tutorialRight, tutorialJump, tutorialJump2, tutorialRamps, tutorialObstacle;
		public TrackScript envShore, envHarbor, envSunset;
	}

	static void BuildTrack(ShipSkins skins)
	{
		GameObject root = SceneObject("GenerateTrack");
		GenerateTrack track = root.AddComponent<GenerateTrack>();
		// The track parent sits at z −20, so a first piece 28 long covers z −20 to 8, and the
		// player at z 0 starts 20 units into it.
		track.trackParent = Node("Track", root.transform, new Vector3(0f, 0f, TrackStartZ)).transform;
		track.cloudParent = Node("Clouds", root.transform, Vector3.zero).transform;

		Pieces pieces = BuildPieces();
		track.flatPiece = pieces.flat;
		track.finishlinePiece = pieces.finish;
		track.simpleJump = pieces.simpleJump;
		// Bonus lists 1 to 3 hold pieces built above. Lists 4 to 6 are empty arrays, not null.
		track.bonusPieces1 = new TrackScript[] { pieces.rampBig };
		track.bonusPieces2 = new TrackScript[] { pieces.doubleWave, pieces.coinRamp };
		track.bonusPieces3 = new TrackScript[] { pieces.obstacleMiddle };
		track.bonusPieces4 = new TrackScript[0];
		track.bonusPieces5 = new TrackScript[0];
		track.bonusPieces6 = new TrackScript[0];

		track.explosionPrefab = explosion;
		track.smokeEffectPrefab = smoke;
		track.coinPrefab = coinPrefab;
		// Line is 5 coins 2 apart, from z 0 to 8. Ring is 8 coins on a circle of radius 3 in the
		// x–y plane, 45° apart. Cross is 9 coins split between the x and y axes, 1.5 apart.
		track.coinShapes = new CoinSpawner[] { CoinShape("CoinShape_Line", 5, 0), CoinShape("CoinShape_Ring", 8, 1), CoinShape("CoinShape_Cross", 9, 2) };
		track.particleGradient = new ParticleSystem.MinMaxGradient(new Color(0.78f, 0.91f, 1f), new Color(0.93f, 0.97f, 1f));
		track.useDebugVal = false;
		track.currentLevelId = 0;
		track.finishBufferLength = 8;
		track.objectAppearCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		// The single pattern has one spot at x 0; the double pattern has spots at x −2.5 and 2.5.
		// Each spot is tilted up 20° and sits 0.3 below the water.
		track.rampPatterns = new Transform[] { RampPattern("RampPattern_Single", 1), RampPattern("RampPattern_Double", 2) };
		track.smallRampPrefab = smallRamp;
		track.bigRampPrefab = bigRamp;
		// A flat dark grey material from the shared cache.
		track.crashedBoatMaterial = Mat(new Color(0.25f, 0.25f, 0.25f));

		// The two clouds and the dock are made once and shared by every level.
		Cloud[] clouds = new Cloud[] { CloudPrefab("Cloud1", new Vector3(14f, 5f, 8f)), CloudPrefab("Cloud2", new Vector3(20f, 7f, 10f)) };
		WaterDock dock = DockPrefab();

		// Each level gets its own list of pieces. Sunset leaves out the flat piece, and the bonus
		// level below uses only coins, ramps and a wave.
		track.normalLevels = new levelData[]
		{
			Level("Lagoon", 26, pieces.envShore, new TrackScript[] { pieces.flat, pieces.coins, pieces.wave, pieces.rampSmall, pieces.buoys, pieces.obstacleLeft, pieces.obstacleRight },
				new Color(0.25f, 0.55f, 1f), new Color(0.75f, 0.9f, 1f), new Color(0.1f, 0.55f, 0.9f), dock, clouds, skins),
			Level("Harbor", 28, pieces.envHarbor, new TrackScript[] { pieces.flat, pieces.coins, pieces.wave, pieces.doubleWave, pieces.rampSmall, pieces.rampBig, pieces.buoys, pieces.obstacleLeft, pieces.obstacleRight },
				new Color(0.35f, 0.5f, 0.8f), new Color(0.85f, 0.88f, 0.95f), new Color(0.15f, 0.4f, 0.6f), dock, clouds, skins),
			Level("Sunset", 30, pieces.envSunset, new TrackScript[] { pieces.coins, pieces.wave, pieces.doubleWave, pieces.rampBig, pieces.coinRamp, pieces.buoys, pieces.obstacleLeft, pieces.obstacleRight, pieces.obstacleMiddle },
				new Color(0.95f, 0.45f, 0.3f), new Color(1f, 0.8f, 0.5f), new Color(0.3f, 0.3f, 0.6f), dock, clouds, skins),
		};
		track.bonusLevels = new levelData[]
		{
			Level("BonusBay", 24, pieces.envShore, new TrackScript[] { pieces.coins, pieces.coinRamp, pieces.rampBig, pieces.wave },
				new Color(0.55f, 0.3f, 0.9f), new Color(0.95f, 0.75f, 1f), new Color(0.2f, 0.75f, 0.8f), dock, clouds, skins),
		};

		// The tutorial receives its eight pieces from BuildPieces; jumpsFailed is passed as 3.
		Tutorial tutorial = SceneObject("Tutorial").AddComponent<Tutorial>();
		tutorial.jumpsFailed = 3;
		tutorial.tutorialPieceLeft = pieces.tutorialLeft;
		tutorial.tutorialPieceRight = pieces.tutorialRight;
		tutorial.tutorialCoinsL = pieces.tutorialCoinsL;
		tutorial.tutorialCoinsR = pieces.tutorialCoinsR;
		tutorial.tutorialJump = pieces.tutorialJump;
		tutorial.tutorialJump2 = pieces.tutorialJump2;
		tutorial.tutorialRamps = pieces.tutorialRamps;
		tutorial.tutorialObstacle = pieces.tutorialObstacle;
	}

	/// <summary>
	/// Fills one levelData asset. Dock, clouds, racers and boss are shared, while colours and
	/// pieces differ per level. Foam is the water colour moved 60% of the way to white, so Lagoon's
	/// (0.1, 0.55, 0.9) gives (0.64, 0.82, 0.96). Lagoon's water colour equals the water pieces'
	/// colour, so Mat returns the very material those pieces use.
	/// </summary>
	static levelData Level(string name, int length, TrackScript environment, TrackScript[] trackPieces, Color skyTop, Color skyBottom, Color water,
		WaterDock dock, Cloud[] clouds, ShipSkins skins)
	{
		levelData level = ScriptableObject.CreateInstance<levelData>();
		level.name = name;
		level.environment = environment;
		level.levelTrackPieces = trackPieces;
		level.length = length;
		level.dock = dock;
		level.ramp = smallRamp;
		level.clouds = clouds;
		level.regularRacers = skins.racers;
		level.bossRacer = skins.boss;
		level.waterMaterial = Mat(water);
		level.GradientTopColor = skyTop;
		level.GradientBotColor = skyBottom;
		level.tileLength = Tile;
		level.waterColor = water;
		level.foamColor = Color.Lerp(water, Color.white, 0.6f);
		level.shoreFoamColor = Color.white;
		level.ParticleColor1 = new Color(0.78f, 0.91f, 1f);
		level.ParticleColor2 = new Color(0.93f, 0.97f, 1f);
		level.obstacleMaterial = Mat(new Color(1f, 0.35f, 0.2f));
		// These boxes equal the obstacle models' boxes, so the cache returns those models' meshes,
		// and both small buoy entries get one and the same Mesh. Pole and net are boxes of their
		// own.
		level.barrel = BoxMesh(new Vector3(0f, 0.55f, 0f), new Vector3(1.6f, 2.2f, 1.6f));
		level.bigBouy = BoxMesh(new Vector3(0f, 0.75f, 0f), new Vector3(2f, 3f, 2f));
		level.pole = BoxMesh(new Vector3(0f, 1f, 0f), new Vector3(0.5f, 4f, 0.5f));
		level.net = BoxMesh(new Vector3(0f, 0.5f, 0f), new Vector3(4f, 2f, 0.2f));
		level.smallTriangleBouy = BoxMesh(new Vector3(0f, 0.5f, 0f), new Vector3(1.2f, 2f, 1.2f));
		level.smallRoundBouy = BoxMesh(new Vector3(0f, 0.5f, 0f), new Vector3(1.2f, 2f, 1.2f));
		// Added to assets for the fill pass.
		assets.Add(level);
		return level;
	}

	static Pieces BuildPieces()
	{
		Pieces p = new Pieces();

		// The third argument is buffersNeeded: 0 for the flat, coin, obstacle and finish pieces, 1
		// for the wave pieces, and 2 for the ramp pieces.
		p.flat = WaterPiece("WaterPiece_Flat", TrackScript.pieceType.Jump, 0);
		LuckyBoxes(p.flat);

		p.coins = WaterPiece("WaterPiece_Coins", TrackScript.pieceType.Jump, 0);
		// Six coins down the middle from z 4 to 24, one every 4 units.
		CoinLine(p.coins.transform, 0f, 4f, 24f, 6);
		LuckyBoxes(p.coins);

		p.wave = WaterPiece("WaterPiece_Wave", TrackScript.pieceType.Jump, 1);
		// Worked wave at z 8 with height 2.6: the front rises over z 8 to 16 and the back falls
		// over z 16 to 22.
		Wave(p.wave, 8f, 2.6f);

		p.doubleWave = WaterPiece("WaterPiece_DoubleWave", TrackScript.pieceType.Jump, 1);
		Wave(p.doubleWave, 3f, 2f);
		Wave(p.doubleWave, 16f, 3f);

		p.simpleJump = WaterPiece("WaterPiece_SimpleJump", TrackScript.pieceType.Jump, 1);
		Wave(p.simpleJump, 10f, 2.6f);

		p.rampSmall = WaterPiece("WaterPiece_RampSmall", TrackScript.pieceType.Jump, 2);
		// The small ramp sits 8 into the piece, 0.3 below the water, tilted up 20°. The big ramp
		// below starts at z 6 and tilts 24°.
		RampSpot(p.rampSmall, RampSpawner.Type.Small, new Vector3(0f, -0.3f, 8f), 20f);

		p.rampBig = WaterPiece("WaterPiece_RampBig", TrackScript.pieceType.Jump, 2);
		RampSpot(p.rampBig, RampSpawner.Type.Big, new Vector3(0f, -0.3f, 6f), 24f);

		p.coinRamp = WaterPiece("WaterPiece_CoinRamp", TrackScript.pieceType.Jump, 2);
		// Three coins at z 1, 3 and 5 lead into the ramp at z 8.
		CoinLine(p.coinRamp.transform, 0f, 1f, 5f, 3);
		RampSpot(p.coinRamp, RampSpawner.Type.Small, new Vector3(0f, -0.3f, 8f), 22f);

		p.buoys = WaterPiece("WaterPiece_Buoys", TrackScript.pieceType.Obstacle, 0);
		// Four buoys across the track, one of them left out at random: a gap to steer through.
		SpawnRandomObjectsButOne gap = p.buoys.gameObject.AddComponent<SpawnRandomObjectsButOne>();
		// Spots at x −5.25, −2.25, 2.25 and 5.25, all on z 14. The outer two push inward (the left
		// one right, the right one left), and the inner two use the default direction.
		gap.prefabList = new List<GameObject>
		{
			ObstacleSpot(p.buoys.transform, buoyModel, new Vector3(-5.25f, 0f, 14f), Obstacle.pushDir.right),
			ObstacleSpot(p.buoys.transform, smallBuoyModel, new Vector3(-2.25f, 0f, 14f), Obstacle.pushDir.defaultDir),
			ObstacleSpot(p.buoys.transform, barrelModel, new Vector3(2.25f, 0f, 14f), Obstacle.pushDir.defaultDir),
			ObstacleSpot(p.buoys.transform, buoyModel, new Vector3(5.25f, 0f, 14f), Obstacle.pushDir.left),
		};

		p.obstacleLeft = WaterPiece("WaterPiece_ObstacleLeft", TrackScript.pieceType.Obstacle, 0);
		// Rocks stand beside the middle of the track: a boat going straight passes, one steering into
		// them crashes.
		Rock(p.obstacleLeft.transform, new Vector3(-5f, 0f, 14f), new Vector3(4f, 3f, 3f));
		// The rock spans x −7 to −3. Four coins at x 3.5, on z 8, 12, 16 and 20, run down the
		// other side.
		CoinLine(p.obstacleLeft.transform, 3.5f, 8f, 20f, 4);

		p.obstacleRight = WaterPiece("WaterPiece_ObstacleRight", TrackScript.pieceType.Obstacle, 0);
		Rock(p.obstacleRight.transform, new Vector3(5f, 0f, 14f), new Vector3(4f, 3f, 3f));
		// Mirror image: the rock spans x 3 to 7 and the coins run at x −3.5.
		CoinLine(p.obstacleRight.transform, -3.5f, 8f, 20f, 4);

		p.obstacleMiddle = WaterPiece("WaterPiece_ObstacleMiddle", TrackScript.pieceType.Obstacle, 0);
		// A rock in the middle behind a ramp: going straight jumps it.
		RampSpot(p.obstacleMiddle, RampSpawner.Type.Small, new Vector3(0f, -0.3f, 2f), 20f);
		// The rock is 6 wide, spanning x −3 to 3, and stands 16 units past the ramp at z 2.
		Rock(p.obstacleMiddle.transform, new Vector3(0f, 0f, 18f), new Vector3(6f, 3f, 3f));

		p.finish = WaterPiece("WaterPiece_Finishline", TrackScript.pieceType.Finishline, 0);
		// The gate stands at z 14, halfway along the piece, where FinishSpawnPoint also is (Tile ×
		// 0.5).
		FinishGate(p.finish.transform, 14f);
		// Before the line, so a box is collected while the race is still on.
		LuckyBoxes(p.finish, 6f);

		// The tutorial's own pieces (GenerateTrack places them when the tutorial is not completed):
		// coins lead to the free side of each buoy line, two waves to flip over, a rock to miss.
		p.tutorialCoinsL = WaterPiece("Tutorial_CoinsL", TrackScript.pieceType.Jump, 0);
		// Coins at x 4 from z 6 to 26, one every 4 units.
		CoinLine(p.tutorialCoinsL.transform, 4f, 6f, 26f, 6);
		p.tutorialLeft = WaterPiece("Tutorial_ObstacleLeft", TrackScript.pieceType.Obstacle, 0);
		// Three big buoys at x −5.5, −3 and −0.5 on z 10, all pushing right. The coins at x 4 run
		// past their open side.
		ObstacleSpot(p.tutorialLeft.transform, buoyModel, new Vector3(-5.5f, 0f, 10f), Obstacle.pushDir.right);
		ObstacleSpot(p.tutorialLeft.transform, buoyModel, new Vector3(-3f, 0f, 10f), Obstacle.pushDir.right);
		ObstacleSpot(p.tutorialLeft.transform, buoyModel, new Vector3(-0.5f, 0f, 10f), Obstacle.pushDir.right);
		CoinLine(p.tutorialLeft.transform, 4f, 2f, 20f, 5);
		p.tutorialCoinsR = WaterPiece("Tutorial_CoinsR", TrackScript.pieceType.Jump, 0);
		CoinLine(p.tutorialCoinsR.transform, -4f, 6f, 26f, 6);
		p.tutorialRight = WaterPiece("Tutorial_ObstacleRight", TrackScript.pieceType.Obstacle, 0);
		// Mirror of the left piece, except that these buoys stand at z 2 and push left.
		ObstacleSpot(p.tutorialRight.transform, buoyModel, new Vector3(5.5f, 0f, 2f), Obstacle.pushDir.left);
		ObstacleSpot(p.tutorialRight.transform, buoyModel, new Vector3(3f, 0f, 2f), Obstacle.pushDir.left);
		ObstacleSpot(p.tutorialRight.transform, buoyModel, new Vector3(0.5f, 0f, 2f), Obstacle.pushDir.left);
		CoinLine(p.tutorialRight.transform, -4f, 2f, 20f, 5);
		p.tutorialJump = WaterPiece("Tutorial_Wave", TrackScript.pieceType.Jump, 0);
		Wave(p.tutorialJump, 8f, 2.6f);
		p.tutorialJump2 = WaterPiece("Tutorial_Wave2", TrackScript.pieceType.Jump, 0);
		// Same place as the first tutorial wave, but 3.2 high instead of 2.6.
		Wave(p.tutorialJump2, 8f, 3.2f);
		p.tutorialRamps = WaterPiece("Tutorial_Ramps", TrackScript.pieceType.Jump, 0);
		RampSpot(p.tutorialRamps, RampSpawner.Type.Small, new Vector3(0f, -0.3f, 8f), 20f);
		p.tutorialObstacle = WaterPiece("Tutorial_Obstacle", TrackScript.pieceType.Obstacle, 0);
		// The rock spans x 2 to 7; coins at x −2 lead past it.
		Rock(p.tutorialObstacle.transform, new Vector3(4.5f, 0f, 14f), new Vector3(5f, 3f, 3f));
		CoinLine(p.tutorialObstacle.transform, -2f, 6f, 22f, 5);

		// Each environment gets its own shore and detail colours; everything else is shared.
		p.envShore = EnvironmentPiece("Env_Shore", new Color(0.9f, 0.85f, 0.6f), new Color(0.2f, 0.6f, 0.25f));
		p.envHarbor = EnvironmentPiece("Env_Harbor", new Color(0.55f, 0.55f, 0.55f), new Color(0.7f, 0.3f, 0.25f));
		p.envSunset = EnvironmentPiece("Env_Sunset", new Color(0.85f, 0.6f, 0.4f), new Color(0.35f, 0.25f, 0.3f));
		return p;
	}

	/// <summary>
	/// A water piece: one tile long (its end point is where the next piece starts), the water is a
	/// collider on the piece itself (Pawn's float ray reads its TrackScript there, and a sinking boat
	/// is let through it), with side walls at the track's edges.
	/// </summary>
	static TrackScript WaterPiece(string name, TrackScript.pieceType type, int buffers)
	{
		GameObject root = PrefabRoot(name);
		// The root is put on the water layer before any child exists, so nodes copy it. Solid then
		// moves the side walls to TrackSideLayer.
		root.layer = WaterLayer;
		MeshCollider water = root.AddComponent<MeshCollider>();
		// The collider is a box 60 wide, 28 long and 2 deep, its top at y 0 from z 0 to 28. The
		// rendered mesh is only the top 0.1 of the same area.
		water.sharedMesh = BoxMesh(new Vector3(0f, -1f, Tile * 0.5f), new Vector3(WaterWidth, 2f, Tile));
		root.AddComponent<MeshFilter>().sharedMesh = BoxMesh(new Vector3(0f, -0.05f, Tile * 0.5f), new Vector3(WaterWidth, 0.1f, Tile));
		MeshRenderer renderer = root.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Mat(new Color(0.1f, 0.55f, 0.9f));

		// Each wall stands half a unit outside the track edge and is 1 wide, so its inner face
		// lies exactly at ±trackWidth / 2.
		float side = Var.trackWidth * 0.5f + 0.5f;
		Solid("SideLeft", root.transform, new Vector3(-side, 0.5f, Tile * 0.5f), new Vector3(1f, 3f, Tile), new Color(0.95f, 0.95f, 0.95f), TrackSideLayer, "trackSide");
		Solid("SideRight", root.transform, new Vector3(side, 0.5f, Tile * 0.5f), new Vector3(1f, 3f, Tile), new Color(0.95f, 0.95f, 0.95f), TrackSideLayer, "trackSide");

		TrackScript piece = root.AddComponent<TrackScript>();
		piece.Type = type;
		piece.batchMeshes = true;
		piece.isWater = true;
		// EndPoint is at z 28, the finish spawn point at z 14, and the ramp spawn point at 30% of
		// the length, z 8.4.
		piece.endPoint = Node("EndPoint", root.transform, new Vector3(0f, 0f, Tile)).transform;
		piece.finishSpawnPoint = Node("FinishSpawnPoint", root.transform, new Vector3(0f, 0f, Tile * 0.5f)).transform;
		piece.rampSpawnPoint = Node("RampSpawnPoint", root.transform, new Vector3(0f, 0f, Tile * 0.3f)).transform;
		piece.buffersNeeded = buffers;
		piece.raiseWave = false;
		piece.rend = renderer;
		piece.meshCollider = water;
		piece.isTransition = false;
		// An empty array, so a piece without LuckyBoxes never has a null list; LuckyBoxes replaces
		// it.
		piece.mysteryBoxes = new MysteryBox[0];
		return piece;
	}

	/// <summary>
	/// A wave across the track: water rising as a slope to its crest and falling behind it. A boat
	/// rides up the front and leaves the crest going up; it counts as the water piece it is part of.
	/// </summary>
	static void Wave(TrackScript piece, float startZ, float height)
	{
		// Rise 8 and fall 6 are fixed, so only the height changes the slopes. At height 2.6 the
		// front tilts up atan(2.6 / 8) ≈ 18° over about 8.41 units. The back tilts down atan(2.6 /
		// 6) ≈ 23.4° over about 6.54 units.
		float rise = 8f;
		float fall = 6f;
		GameObject wave = Node("Wave", piece.transform, new Vector3(0f, 0f, startZ));
		GameObject front = Node("Front", wave.transform, Vector3.zero);
		front.transform.localRotation = Quaternion.Euler(-Mathf.Atan2(height, rise) * Mathf.Rad2Deg, 0f, 0f);
		SlopeBox(front, piece, Mathf.Sqrt(rise * rise + height * height), Var.trackWidth);
		// The back starts at the crest, height up and rise forward. It reaches the water again at
		// rise + fall, 14 units past startZ.
		GameObject back = Node("Back", wave.transform, new Vector3(0f, height, rise));
		back.transform.localRotation = Quaternion.Euler(Mathf.Atan2(height, fall) * Mathf.Rad2Deg, 0f, 0f);
		SlopeBox(back, piece, Mathf.Sqrt(fall * fall + height * height), Var.trackWidth);
	}

	/// <summary> The collider of a slope: its top face through the object's origin, reaching forward along z by length. </summary>
	static void SlopeBox(GameObject slab, TrackScript piece, float length, float width)
	{
		// The layer is set here as well, even though Node already copied it from the parent.
		// TrackPieceCollider ties the slab back to its piece.
		slab.layer = WaterLayer;
		BoxCollider box = slab.AddComponent<BoxCollider>();
		// The top face runs through the origin at y 0, as with the ramp box, so the object's
		// rotation alone sets the slope.
		box.center = new Vector3(0f, -1f, length * 0.5f);
		box.size = new Vector3(width, 2f, length);
		slab.AddComponent<TrackPieceCollider>().owner = piece;
		slab.AddComponent<MeshFilter>().sharedMesh = BoxMesh(box.center, box.size);
		slab.AddComponent<MeshRenderer>().sharedMaterial = Mat(new Color(0.2f, 0.65f, 0.95f));
	}

	/// <summary> A spot where RampSpawner puts a ramp prefab when the piece is made, tilted up by angle. </summary>
	static void RampSpot(TrackScript piece, RampSpawner.Type type, Vector3 position, float angle)
	{
		GameObject spot = Node("RampSpawner_" + type, piece.transform, position);
		// A negative rotation about x tips the forward end up, so an angle of 20 gives a 20° ramp.
		spot.transform.localRotation = Quaternion.Euler(-angle, 0f, 0f);
		RampSpawner spawner = spot.AddComponent<RampSpawner>();
		spawner.type = type;
		spawner.power = 1f;
	}

	static GameObject ObstacleSpot(Transform parent, GameObject model, Vector3 position, Obstacle.pushDir dir)
	{
		// Only a marker: the spot carries the Obstacle script and a reference to the model prefab,
		// not the model itself. It is on ObstacleLayer and is returned so it can go into a spawn
		// list.
		GameObject spot = Node("Obstacle", parent, position);
		spot.layer = ObstacleLayer;
		Obstacle obstacle = spot.AddComponent<Obstacle>();
		obstacle.obstacleObject = model;
		obstacle.dir = dir;
		return spot;
	}

	/// <summary>
	/// A solid rock: hitting it is a crash (its top is "trackTop" and it belongs to no water piece).
	/// </summary>
	static void Rock(Transform parent, Vector3 position, Vector3 size)
	{
		// The rock is lifted so its base is 0.8 under the water. A 3-high rock has its centre at y
		// 0.7 and spans −0.8 to 2.2.
		Solid("Rock", parent, position + new Vector3(0f, size.y * 0.5f - 0.8f, 0f), size, new Color(0.45f, 0.42f, 0.4f), ObstacleLayer, "trackTop");
	}

	static void CoinLine(Transform parent, float x, float fromZ, float toZ, int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Coins are spread evenly with both ends included, so 4 coins from 8 to 20 land at 8,
			// 12, 16 and 20. With one coin the division by count − 1 is skipped and the coin goes
			// to fromZ; with zero coins nothing is made.
			float z = count > 1 ? Mathf.Lerp(fromZ, toZ, i / (float)(count - 1)) : fromZ;
			// Each coin floats at y 1 and is a full coin built in place under the piece.
			MakeCoin(Node("Coin", parent, new Vector3(x, 1f, z)));
		}
	}

	/// <summary> Boxes a lucky-find run may show on this piece (TrackScript hides all, then shows one). </summary>
	static void LuckyBoxes(TrackScript piece, float z = 20f)
	{
		// Three boxes across the track, 2 apart and 0.5 up, at the given z. The new array replaces
		// whatever list the piece had.
		float[] xs = { -2f, 0f, 2f };
		piece.mysteryBoxes = new MysteryBox[xs.Length];
		for (int i = 0; i < xs.Length; i++)
		{
			GameObject spot = Node("LuckyBox", piece.transform, new Vector3(xs[i], 0.5f, z));
			MysteryBox box = spot.AddComponent<MysteryBox>();
			box.boxObject = luckyBoxModel;
			box.radius = 2.5f;
			box.collectEffect = luckyCollect;
			piece.mysteryBoxes[i] = box;
		}
	}

	static void FinishGate(Transform piece, float z)
	{
		GameObject gate = Node("FinishLine", piece, new Vector3(0f, 0f, z));
		// The posts stand where the side walls are. The banner is one unit wider than the track,
		// and the stripe is exactly as wide as the track.
		float side = Var.trackWidth * 0.5f + 0.5f;
		Visual("PostLeft", gate.transform, new Vector3(-side, 3f, 0f), new Vector3(0.6f, 6f, 0.6f), Color.white);
		Visual("PostRight", gate.transform, new Vector3(side, 3f, 0f), new Vector3(0.6f, 6f, 0.6f), Color.white);
		GameObject banner = Node("BannerHolder", gate.transform, new Vector3(0f, 6f, 0f));
		GameObject bannerModel = Visual("Banner", banner.transform, Vector3.zero, new Vector3(Var.trackWidth + 1f, 1.2f, 0.1f), Color.black);
		bannerModel.AddComponent<JiggleObject>().stiffness = 15f;
		Visual("Stripe", gate.transform, new Vector3(0f, 0.02f, 0f), new Vector3(Var.trackWidth, 0.02f, 1f), Color.white);
		GameObject effects = Node("PassEffects", gate.transform, new Vector3(0f, 3f, 0f));
		Particles("Confetti", effects.transform, Vector3.zero, true, false, 2f);
		// Inactive until shown. Its confetti is set to play on awake and not loop, so it fires
		// once when the holder is turned on.
		effects.SetActive(false);
		FinishLine finish = gate.AddComponent<FinishLine>();
		finish.passEffects = effects;
	}

	/// <summary>
	/// Scenery beside the track, two tiles long: shores with a few buildings that rise into view as
	/// the camera nears (TrackSegment), one of three shapes of hill picked at random.
	/// </summary>
	static TrackScript EnvironmentPiece(string name, Color shore, Color detail)
	{
		// Two tiles long, so 56 units.
		float length = Tile * 2f;
		GameObject root = PrefabRoot(name);
		// The layer is set before any child is made, so every node copies SceneryLayer through
		// Node.
		root.layer = SceneryLayer;
		Visual("ShoreLeft", root.transform, new Vector3(-40f, 0.5f, length * 0.5f), new Vector3(20f, 2f, length), shore);
		Visual("ShoreRight", root.transform, new Vector3(40f, 0.5f, length * 0.5f), new Vector3(20f, 2f, length), shore);
		GameObject details = Node("Details", root.transform, Vector3.zero);
		Visual("HouseLeft", details.transform, new Vector3(-38f, 4f, length * 0.3f), new Vector3(6f, 6f, 6f), detail);
		Visual("HouseRight", details.transform, new Vector3(40f, 5f, length * 0.7f), new Vector3(6f, 8f, 6f), detail);
		Visual("Tree", details.transform, new Vector3(-44f, 5f, length * 0.8f), new Vector3(2f, 8f, 2f), new Color(0.2f, 0.55f, 0.25f));
		GameObject hills = Node("Hills", root.transform, Vector3.zero);
		List<GameObject> hillShapes = new List<GameObject>
		{
			Visual("HillLow", hills.transform, new Vector3(-70f, 6f, length * 0.5f), new Vector3(30f, 12f, length), shore),
			Visual("HillHigh", hills.transform, new Vector3(-70f, 12f, length * 0.5f), new Vector3(30f, 24f, length), shore),
			Visual("HillRight", hills.transform, new Vector3(70f, 9f, length * 0.5f), new Vector3(30f, 18f, length), shore),
		};
		// All three hills are built as children, and SpawnRandomObjects gets them as its list.
		hills.AddComponent<SpawnRandomObjects>().prefabList = hillShapes;

		TrackScript piece = root.AddComponent<TrackScript>();
		piece.Type = TrackScript.pieceType.Jump;
		piece.batchMeshes = true;
		piece.isWater = false;
		piece.endPoint = Node("EndPoint", root.transform, new Vector3(0f, 0f, length)).transform;
		// Among the points a water piece has, only the end point is set here; there is no finish
		// or ramp spawn point and no buffer count.
		piece.buffersNeeded = 0;
		piece.mysteryBoxes = new MysteryBox[0];

		TrackSegment segment = root.AddComponent<TrackSegment>();
		segment.startPoint = Node("StartPoint", root.transform, Vector3.zero).transform;
		// Segment and piece share one end point transform, and the start point is the root's
		// origin.
		segment.endPoint = piece.endPoint;
		segment.detailHolder = details.transform;
		// The far distance, near distance and minimum detail height are passed as they stand.
		segment.farDistance = 180f;
		segment.nearDistance = 110f;
		segment.detailMinHeight = -7f;
		return piece;
	}

	static Cloud CloudPrefab(string name, Vector3 size)
	{
		GameObject root = PrefabRoot(name);
		root.layer = SceneryLayer;
		GameObject model = Visual("Model", root.transform, Vector3.zero, size, Color.white);
		Cloud cloud = root.AddComponent<Cloud>();
		cloud.filter = model.GetComponent<MeshFilter>();
		// The first mesh is the model's own box, the same cache key. The second is 1.3 times as
		// wide and 0.8 times as high, so Cloud1's (14, 5, 8) gives (18.2, 4, 8).
		cloud.randomMeshes = new Mesh[] { BoxMesh(Vector3.zero, size), BoxMesh(Vector3.zero, new Vector3(size.x * 1.3f, size.y * 0.8f, size.z)) };
		return cloud;
	}

	static WaterDock DockPrefab()
	{
		// The start dock beside the player, to the left of the track: scenery only.
		GameObject root = PrefabRoot("Dock");
		root.layer = SceneryLayer;
		// The planks are 3 wide and 12 long at x −5, reaching z −10 to 2. The posts stand at x
		// −3.6, at z −9 and 1.
		Visual("Planks", root.transform, new Vector3(-5f, 0.3f, -4f), new Vector3(3f, 0.3f, 12f), new Color(0.55f, 0.38f, 0.2f));
		Visual("Post1", root.transform, new Vector3(-3.6f, 0f, -9f), new Vector3(0.4f, 2f, 0.4f), new Color(0.4f, 0.28f, 0.15f));
		Visual("Post2", root.transform, new Vector3(-3.6f, 0f, 1f), new Vector3(0.4f, 2f, 0.4f), new Color(0.4f, 0.28f, 0.15f));
		return root.AddComponent<WaterDock>();
	}

	/// <summary>
	/// Shape 0 is a line along z, 1 is a ring, and any other value is the cross. Only the positions
	/// are made, as empty child nodes, and the CoinSpawner is added last.
	/// </summary>
	static CoinSpawner CoinShape(string name, int count, int shape)
	{
		GameObject root = PrefabRoot(name);
		for (int i = 0; i < count; i++)
		{
			Vector3 position;
			switch (shape)
			{
				case 0:
					position = new Vector3(0f, 0f, i * 2f);
					break;
				case 1:
					// The angle steps by 2π / count, so 8 coins are 45° apart on a circle of
					// radius 3.
					float a = i * Mathf.PI * 2f / count;
					position = new Vector3(Mathf.Cos(a) * 3f, Mathf.Sin(a) * 3f, 0f);
					break;
				default:
					// The first half of the coins goes along x and the rest along y. count / 2 and
					// count / 4 are integer divisions, giving 4 and 2 for 9 coins.
					position = i < count / 2 ? new Vector3((i - count / 4) * 1.5f, 0f, 0f) : new Vector3(0f, (i - count / 2 - count / 4) * 1.5f, 0f);
					break;
			}
			Node("CoinPosition" + (i + 1), root.transform, position);
		}
		return root.AddComponent<CoinSpawner>();
	}

	static Transform RampPattern(string name, int ramps)
	{
		GameObject root = PrefabRoot(name);
		for (int i = 0; i < ramps; i++)
		{
			// Spots are centred on x 0 at (i − (ramps − 1) / 2) × 5, so two ramps land at −2.5 and
			// 2.5.
			GameObject spot = Node("Ramp" + (i + 1), root.transform, new Vector3((i - (ramps - 1) * 0.5f) * 5f, -0.3f, 0f));
			spot.transform.localRotation = Quaternion.Euler(-20f, 0f, 0f);
		}
		return root.transform;
	}

	// ------------------------------------------------------------------------------------------
	// Object helpers

	/// <summary> A root object of the scene. </summary>
	static GameObject SceneObject(string name)
	{
		// Scene roots go only into built, so they are filled but never made prefabs.
		GameObject go = SceneKit.Obj(name, null);
		built.Add(go);
		return go;
	}

	/// <summary> The root of a prefab; it is marked a prefab once the whole build is done. </summary>
	static GameObject PrefabRoot(string name, bool atOrigin = false)
	{
		GameObject go = SceneKit.Obj(name, null);
		// Far below the world (prefabs take no part in physics anyway). Effects stay at the
		// origin: GameCamera puts them under itself with Instantiate(effect, parent), which keeps the
		// prefab's position as the local one.
		go.transform.position = atOrigin ? Vector3.zero : new Vector3(0f, -10000f, 0f);
		// Recorded in both lists, so the fill pass covers the prefab and the end of Build marks it
		// a prefab.
		prefabs.Add(go);
		built.Add(go);
		return go;
	}

	/// <summary> An empty child on the parent's layer. </summary>
	static GameObject Node(string name, Transform parent, Vector3 localPosition)
	{
		// Node adds to neither list; the fill pass reaches it through its root's children.
		GameObject go = SceneKit.Obj(name, parent);
		go.transform.localPosition = localPosition;
		// A node with a null parent keeps the layer SceneKit gives it.
		if (parent != null)
		{
			go.layer = parent.gameObject.layer;
		}
		return go;
	}

	/// <summary> A box that is only seen: mesh and renderer, no collider. </summary>
	static GameObject Visual(string name, Transform parent, Vector3 localPosition, Vector3 size, Color color)
	{
		GameObject go = Node(name, parent, localPosition);
		// The mesh is centred on the object, so localPosition is the centre of the box.
		go.AddComponent<MeshFilter>().sharedMesh = BoxMesh(Vector3.zero, size);
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(color);
		return go;
	}

	/// <summary> A box that is seen and hit: a BoxCollider of its size, on the given layer and tag. </summary>
	static GameObject Solid(string name, Transform parent, Vector3 localPosition, Vector3 size, Color color, int layer, string tag)
	{
		GameObject go = Visual(name, parent, localPosition, size, color);
		// Set after Node copied the parent's layer, so this value wins. Children made later under
		// this box would copy the new layer.
		go.layer = layer;
		go.tag = tag;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = Vector3.zero;
		// The collider matches the mesh and is centred on the object.
		box.size = size;
		return go;
	}

	static ParticleSystem Particles(string name, Transform parent, Vector3 localPosition, bool playOnAwake, bool loop, float duration)
	{
		GameObject go = Node(name, parent, localPosition);
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		// The module structs are handles on the system, so setting values on a local copy changes
		// the system itself.
		ParticleSystem.MainModule main = ps.main;
		main.playOnAwake = playOnAwake;
		main.loop = loop;
		main.duration = duration;
		// Lifetime is the duration capped at 0.5, so 0.4 stays 0.4 and 1.5 becomes 0.5.
		main.startLifetime = Mathf.Min(duration, 0.5f);
		main.maxParticles = 100;
		ParticleSystem.EmissionModule emission = ps.emission;
		emission.rateOverTime = 20f;
		return ps;
	}

	static Material Mat(Color color)
	{
		Material material;
		// Keyed on the exact colour, alpha included, so two colours equal in RGB but not in alpha
		// get two materials.
		if (!materials.TryGetValue(color, out material))
		{
			material = new Material(standardShader);
			// The name is only a label; the dictionary key, not the name, decides reuse.
			material.name = "Flat " + ColorUtilityHex(color);
			material.color = color;
			material.mainTexture = blankTexture;
			materials[color] = material;
		}
		return material;
	}

	static string ColorUtilityHex(Color c)
	{
		// Each channel is multiplied by 255, cut toward zero and written as two hex digits; alpha
		// is left out. (0.1, 0.55, 0.9) gives 25, 140 and 229, so 198CE5.
		return ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2");
	}

	/// <summary> A box mesh: eight corners and twelve triangles, its bounds the box. </summary>
	static Mesh BoxMesh(Vector3 center, Vector3 size)
	{
		// The key prints centre and size to three decimals, so boxes that differ by less than that
		// round to one key and share the first mesh made.
		string key = center.ToString("F3") + size.ToString("F3");
		Mesh mesh;
		if (meshes.TryGetValue(key, out mesh))
		{
			return mesh;
		}
		// h is the half size. Corners 0 to 3 form the back face (−z) and 4 to 7 the front face
		// (+z), and all six faces share these eight corners.
		Vector3 h = size * 0.5f;
		mesh = new Mesh();
		mesh.name = "Box " + size.ToString("F1");
		mesh.vertices = new Vector3[]
		{
			center + new Vector3(-h.x, -h.y, -h.z), center + new Vector3(h.x, -h.y, -h.z),
			center + new Vector3(h.x, h.y, -h.z), center + new Vector3(-h.x, h.y, -h.z),
			center + new Vector3(-h.x, -h.y, h.z), center + new Vector3(h.x, -h.y, h.z),
			center + new Vector3(h.x, h.y, h.z), center + new Vector3(-h.x, h.y, h.z),
		};
		// Each face is two triangles wound clockwise as seen from outside the box, which the
		// engine draws as the front face.
		mesh.triangles = new int[]
		{
			0, 2, 1, 0, 3, 2, // back
			4, 5, 6, 4, 6, 7, // front
			0, 1, 5, 0, 5, 4, // bottom
			3, 6, 2, 3, 7, 6, // top
			0, 4, 7, 0, 7, 3, // left
			1, 2, 6, 1, 6, 5, // right
		};
		// The bounds then fit the box exactly.
		mesh.RecalculateBounds();
		meshes[key] = mesh;
		return mesh;
	}

	/// <summary>
	/// What the engine's deserializer gives a game script: its serialized fields (public or
	/// [SerializeField], not static, readonly or [NonSerialized]) that are arrays, lists, strings or
	/// plain [Serializable] classes are never null. Object references are left as they are.
	/// </summary>
	static void FillSerialized(object target)
	{
		// Only objects of the game's own assembly, the one holding GameLogic, are filled. Engine
		// components such as Camera, Light or Rigidbody pass through untouched.
		if (target == null || target.GetType().Assembly != typeof(GameLogic).Assembly)
		{
			return;
		}
		FillFields(target, 0);
	}

	static void FillFields(object target, int depth)
	{
		// The depth limit stops nested or self-referring serializable classes from recursing
		// without end.
		if (depth > 5)
		{
			return;
		}
		// Walks up the base classes while they stay in the game assembly. DeclaredOnly lists each
		// class's own fields once, including the private fields of base classes.
		for (Type type = target.GetType(); type != null && type.Assembly == typeof(GameLogic).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				// Readonly, const and [NonSerialized] fields are left alone.
				if (field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
				{
					continue;
				}
				// A non-public field counts only if it carries [SerializeField].
				if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
				{
					continue;
				}
				Type fieldType = field.FieldType;
				object value = field.GetValue(target);
				// Only null fields are set, and a value the build already gave is kept. A plain
				// serializable value is still walked, so its own null fields get filled.
				if (value == null)
				{
					value = DefaultSerialized(fieldType);
					// DefaultSerialized returns null for object references and any other unhandled
					// type, and those fields stay null.
					if (value != null)
					{
						field.SetValue(target, value);
					}
				}
				if (value != null && IsPlainSerializable(fieldType))
				{
					FillFields(value, depth + 1);
				}
			}
		}
	}

	/// <summary>
	/// A string becomes empty, a one-dimensional array an empty array of its element type, and a
	/// List&lt;T&gt; a new empty list. AnimationCurve and Gradient get new instances. A plain
	/// serializable class gets a new instance, even through a non-public constructor. Anything
	/// else, such as a multidimensional array or a component reference, gives null.
	/// </summary>
	static object DefaultSerialized(Type type)
	{
		if (type == typeof(string))
		{
			return string.Empty;
		}
		if (type.IsArray && type.GetArrayRank() == 1)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type == typeof(AnimationCurve))
		{
			return new AnimationCurve();
		}
		if (type == typeof(Gradient))
		{
			return new Gradient();
		}
		if (IsPlainSerializable(type))
		{
			return Activator.CreateInstance(type, true);
		}
		return null;
	}

	/// <summary>
	/// True for a concrete [Serializable] class of the game assembly that is not an engine object
	/// and has a parameterless constructor of any visibility. Structs are excluded because IsClass
	/// is false for them.
	/// </summary>
	static bool IsPlainSerializable(Type type)
	{
		return type.IsClass && !type.IsAbstract && type.IsSerializable && type.Assembly == typeof(GameLogic).Assembly
			&& !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null;
	}
}
