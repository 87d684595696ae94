// The prefabs of the race: the driver, the kart and the items with their holders, wired as the
// inspector would, with placeholder art.
using UnityEngine;

/// <summary>
/// Builds the race's prefabs in code: the driver with its bones and eyes, the kart with its wheels,
/// effects, lights, shadows and sounds, and the item manager with one thrown prefab and one holder
/// per item. Each public builder saves Host.makingAssets, sets it true while it builds and then
/// puts the saved value back, so a build started inside another build leaves the outer setting as
/// it found it. Model, Particles, SharedSound and RandomSound each add a named child under a
/// parent, with placeholder art that takes the child's name. Items ties each thrown item to its
/// holder by a type number, which is also that item's index in the list the manager gets.
/// </summary>
static class KartParts
{
	public static GameObject Character(string name)
	{
		// The old value is kept rather than set to false at the end, so a call from inside another
		// build does not clear the flag early.
		bool making = Host.makingAssets;
		Host.makingAssets = true;
		var go = new GameObject(name);
		go.AddComponent<Animator>();
		Character c = go.AddComponent<Character>();
		// Each driver gets its own materials for skin, eyes and eyelids, named after it, because
		// Parts.Material makes a new one on every call.
		c.rend = Parts.Add<SkinnedMeshRenderer>("Body", go.transform);
		c.rend.sharedMaterial = Parts.Material(name + " Skin");
		// Spine and head form a chain: the spine is 0.4 above the root and the head 0.45 above the
		// spine, so the head ends up at 0.85. The hand hangs off the spine and moves with it.
		Transform spine = Parts.Make("Spine", go.transform, 0, 0.4f, 0).transform;
		Transform head = Parts.Make("Head", spine, 0, 0.45f, 0).transform;
		c.hand = Parts.Make("Hand", spine, 0.25f, 0.15f, 0.3f).transform;
		// The look target hangs off the root, 3 m ahead at 0.9 up, rather than off the head, so
		// the wiggling bones do not move it.
		c.lookObj = Parts.Make("Look Target", go.transform, 0, 0.9f, 3).transform;
		c.buttPos = new Vector3(0, 0.35f, 0);
		// The spine wiggles at full factor and the head at half of it.
		c.wiggleBones = new[] { new WiggleBone { bone = spine, wiggleFactor = 1 }, new WiggleBone { bone = head, wiggleFactor = 0.5f } };
		// The eyes sit 0.06 to either side of the head's centre. Only the right one, with positive
		// x, gets flipX.
		c.eyes = new[] { Eye(name + " Eye L", head, -0.06f), Eye(name + " Eye R", head, 0.06f) };
		c.eyeLidMat = Parts.Material(name + " Eyelids");
		Host.makingAssets = making;
		return go;
	}

	/// <summary>
	/// One eye in head space: 0.05 up and 0.15 forward, with its own material and ranges of ±0.1
	/// across and ±0.05 up and down.
	/// </summary>
	static MovingEye Eye(string name, Transform head, float x)
	{
		return new MovingEye { localObj = head, eyePos = new Vector3(x, 0.05f, 0.15f), mat = Parts.Material(name),
			xRange = new Vector2(-0.1f, 0.1f), yRange = new Vector2(-0.05f, 0.05f), flipX = x > 0 };
	}

	/// <summary>
	/// Returns the kart root. Components go on the root first, and every part made afterwards is
	/// assigned to them.
	/// </summary>
	public static GameObject KartPrefab()
	{
		bool making = Host.makingAssets;
		Host.makingAssets = true;
		var go = new GameObject("Kart");
		go.AddComponent<Rigidbody>();
		Kart kart = go.AddComponent<Kart>();
		go.AddComponent<WaypointChecker>();
		go.AddComponent<KartInputPlayer>();
		// Both input components go on every kart. The AI one starts disabled, so the kart takes
		// player input until something enables it.
		go.AddComponent<KartInputAI>().enabled = false;
		KartAudio aud = go.AddComponent<KartAudio>();
		KartEffects fx = go.AddComponent<KartEffects>();
		KartHeadlights lights = go.AddComponent<KartHeadlights>();
		KartLod lod = go.AddComponent<KartLod>();

		// Child 0 turns with the kart; its child 0 is the visual mesh that tilts, drifts and spins.
		Transform rotator = Parts.Make("Rotator", go.transform).transform;
		Transform visual = Parts.Make("Visual Mesh", rotator).transform;
		MeshRenderer body = Model("Body", visual, 0, 0.6f, 0);
		kart.bodyMeshes = new[] { body };
		// The LOD swaps the mesh on the body's own filter, the one Model made, between a high-poly
		// and a low-poly version.
		lod.meshes = new[] { new LodMesh { theFilter = body.GetComponent<MeshFilter>(), highPoly = Parts.Mesh("Kart Body"), lowPoly = Parts.Mesh("Kart Body Low") } };
		kart.steeringWheel = Model("Steering Wheel", visual, 0, 0.9f, 0.3f).transform;
		kart.seatPos = new Vector3(0, 0.5f, -0.2f);

		// Wheels in the order front left, front right, back right, back left, as the ground plane
		// fit and the corner casts take them. The box bottom sits just under the cast origins.
		float[,] corners = { { -0.6f, 0.8f }, { 0.6f, 0.8f }, { 0.6f, -0.8f }, { -0.6f, -0.8f } };
		kart.wheels = new KartWheel[4];
		kart.wheelMeshes = new MeshRenderer[4];
		for (int i = 0; i < 4; i++)
		{
			// The wheel points sit on the rotator at y = 0.4, while their meshes sit on the visual
			// at 0.3. The tilting visual carries the wheel meshes but not the wheel points.
			GameObject wheel = Parts.Make("Wheel " + i, rotator, corners[i, 0], 0.4f, corners[i, 1]);
			kart.wheels[i] = wheel.AddComponent<KartWheel>();
			kart.wheels[i].suspensionDistance = 0.6f;
			// Indices 2 and 3 are the back wheels, so only they leave tire marks.
			if (i > 1) wheel.AddComponent<TireMarkCreate>().tireMarkMaterials = new[] { Parts.Material("Tire Mark") };
			kart.wheelMeshes[i] = Model("Wheel Mesh " + i, visual, corners[i, 0], 0.3f, corners[i, 1]);
		}
		// Wheels cast against the default layer (bit 0) and Walls (1 << 8 = 256), a mask of 257.
		// This leaves out items and the kart's own box and trigger.
		kart.wheelCastMask = 1 | 1 << Game.Walls;
		// The AI keeps the kart's own curve, which reverses too.
		kart.speedCurve = AnimationCurve.EaseInOut(-1, -20, 1, 20);
		// The corner casts start at opposite corners, front left and back right, at the wheel
		// points' height of 0.4. They are a little wider than the wheels' ±0.6.
		kart.cornerCast0 = new Vector3(-0.7f, 0.4f, 1);
		kart.cornerCast1 = new Vector3(0.7f, 0.4f, -1);
		// The solid box is 1.2 × 0.5 × 1.8, with its bottom at 0.35. The item trigger encloses it
		// with 0.2 m to spare on each side. Items ignore KartBox, so they meet the kart only
		// through this trigger.
		Parts.Box("Box Collider", rotator, new Vector3(0, 0.6f, 0), new Vector3(1.2f, 0.5f, 1.8f), Game.KartBox);
		kart.itemCol = Parts.Box("Item Trigger", rotator, new Vector3(0, 0.6f, 0), new Vector3(1.6f, 1, 2.2f), Game.KartTrigger, true);

		// Flames, exhaust and fire at the engine, sparks, dust and pepper on the kart.
		fx.engine = Parts.Make("Engine", visual, 0, 0.6f, -0.8f).transform;
		// The flames hang 0.3 behind the engine point, which itself sits 0.8 behind the kart's
		// centre.
		fx.flames = Model("Flames", fx.engine, 0, 0, -0.3f);
		fx.fireColor = new Color(1, 0.5f, 0.1f);
		fx.chargedFireColor = new Color(0.3f, 0.6f, 1);
		// Two exhausts, 0.3 to either side of the engine.
		fx.exhaust = new[] { Particles("Exhaust L", fx.engine, -0.3f), Particles("Exhaust R", fx.engine, 0.3f) };
		fx.fire = Particles("Fire", fx.engine);
		fx.burnerStart = Particles("Burner Start", fx.engine);
		fx.landParticle = Particles("Land Dust", rotator);
		fx.sparks = Particles("Sparks", rotator);
		fx.pepperParticles = Particles("Pepper", visual);
		// The burner fire is a mesh behind the engine with a light that starts off. BurnerFire
		// gets its normal and charged colours here.
		GameObject burner = Model("Burner Fire", visual, 0, 0.6f, -1.2f).gameObject;
		burner.AddComponent<Light>().enabled = false;
		BurnerFire fire = burner.AddComponent<BurnerFire>();
		fire.burnColor = new Color(1, 0.4f, 0.1f);
		fire.chargedColor = new Color(0.3f, 0.5f, 1);

		lights.headlightOnMat = Parts.Material("Headlight On");
		lights.headlightOffMat = Parts.Material("Headlight Off");
		lights.taillightOnMat = Parts.Material("Taillight On");
		lights.taillightOffMat = Parts.Material("Taillight Off");
		lights.headlightMesh = Model("Headlights", visual, 0, 0.6f, 0.9f);
		// Each lamp mesh starts with its off material and its light disabled, so the prefab begins
		// with its lights off.
		lights.headlightMesh.sharedMaterial = lights.headlightOffMat;
		lights.headlight = lights.headlightMesh.gameObject.AddComponent<Light>();
		lights.headlight.enabled = false;
		lights.taillightMesh = Model("Taillights", visual, 0, 0.6f, -0.9f);
		lights.taillightMesh.sharedMaterial = lights.taillightOffMat;
		lights.taillight = lights.taillightMesh.gameObject.AddComponent<Light>();
		lights.taillight.enabled = false;

		// The shadow follows the rotator from outside it; the map icon is taken out at start.
		kart.directionalShadow = Model("Directional Shadow", go.transform, 0, 0.05f, 0).transform;
		// The LOD gets both shadows: the directional one on the root and the contact one on the
		// rotator.
		lod.shadow0 = kart.directionalShadow.gameObject;
		lod.shadow1 = Model("Contact Shadow", rotator, 0, 0.05f, 0).gameObject;
		kart.mapIcon = Parts.Add<SpriteRenderer>("Map Icon", go.transform);

		Transform sounds = Parts.Make("Sounds", go.transform).transform;
		// These four sources loop. The one-shot sounds below are wrapped in SharedSnd or
		// RandomSnd.
		aud.engineSnd = Parts.Audio(Parts.Make("Engine", sounds), Parts.Clip("Engine"), true);
		// This equals the speed curve's top value of 20.
		aud.referenceVelocity = 20;
		aud.boostSnd = Parts.Audio(Parts.Make("Boost", sounds), Parts.Clip("Boost"), true);
		aud.tireScreechSnd = Parts.Audio(Parts.Make("Tire Screech", sounds), null, true);
		aud.burnerSnd = Parts.Audio(Parts.Make("Burner", sounds), Parts.Clip("Burner"), true);
		// A shared sound holds several clips on one source; the jump source, for example, carries
		// both Jump and Land.
		aud.jumpSnd = SharedSound("Jump", sounds, "Jump", "Land");
		aud.boostStartSnd = SharedSound("Boost Start", sounds, "Boost Start", "Boost Fail");
		aud.ItemSnd = SharedSound("Item", sounds, "Dough", "Dough Full", "Fortune Cookie");
		aud.collisionSnd = RandomSound("Collision", sounds, "Crash 0", "Crash 1", "Crash 2");
		Host.makingAssets = making;
		return go;
	}

	/// <summary>
	/// Gives the new child a mesh filter and a renderer, whose placeholder mesh and material both
	/// take the child's name. A null parent makes it a root object.
	/// </summary>
	static MeshRenderer Model(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = Parts.Make(name, parent, x, y, z);
		go.AddComponent<MeshFilter>().sharedMesh = Parts.Mesh(name);
		MeshRenderer rend = go.AddComponent<MeshRenderer>();
		rend.sharedMaterial = Parts.Material(name);
		return rend;
	}

	/// <summary>
	/// A particle system on a new child, offset only along x.
	/// </summary>
	static ParticleSystem Particles(string name, Transform parent, float x = 0)
	{
		return Parts.Make(name, parent, x).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// SharedSound and RandomSound differ only in the component they add. Each gets a non-looping
	/// source on its own object and one blank clip per name, kept in the given order.
	/// </summary>
	static SharedSnd SharedSound(string name, Transform parent, params string[] clips)
	{
		GameObject go = Parts.Make(name, parent);
		SharedSnd snd = go.AddComponent<SharedSnd>();
		snd.src = Parts.Audio(go);
		snd.clips = System.Array.ConvertAll(clips, c => Parts.Clip(c));
		return snd;
	}

	static RandomSnd RandomSound(string name, Transform parent, params string[] clips)
	{
		GameObject go = Parts.Make(name, parent);
		RandomSnd snd = go.AddComponent<RandomSnd>();
		snd.src = Parts.Audio(go);
		snd.clips = System.Array.ConvertAll(clips, c => Parts.Clip(c));
		return snd;
	}

	/// <summary>
	/// Builds every item prefab and holder, lists them in type order and hands the list to a new
	/// ItemManager under parent.
	/// </summary>
	public static ItemManager Items(Transform parent)
	{
		bool making = Host.makingAssets;
		Host.makingAssets = true;
		// Thrown items stand on the default layer and on Walls, the same mask the kart's wheels
		// use.
		int mask = 1 | 1 << Game.Walls;

		// Blueberries bounce along and break on the fourth wall hit.
		Blueberry berry = Thrown<Blueberry>("Blueberry", 0, 0.4f, mask);
		berry.slides = berry.keepSpeed = true;
		berry.moveSpeed = 20;
		berry.throwAngle = new Vector3(0, 0.3f, 1);
		berry.throwForce = 1;
		berry.bounceForce = 3;
		berry.maxWallHits = 3;
		Parts.Audio(berry.gameObject, Parts.Clip("Berry Bounce"));
		// One burst effect and one stain mark.
		AddLeftover(berry.transform, 1, "Berry Stain");

		// Butter slides straight on; a wall only makes it thud.
		Butter butter = Thrown<Butter>("Butter", 1, 0.5f, mask);
		butter.slides = butter.keepSpeed = butter.keepStraight = true;
		butter.moveSpeed = 15;
		butter.throwAngle = new Vector3(0, 0.2f, 1);
		butter.throwForce = 1;
		Parts.Audio(butter.gameObject, Parts.Clip("Butter Slide"), true);
		butter.hitSnd = Parts.Audio(Parts.Make("Hit Sound", butter.transform), Parts.Clip("Butter Hit"));
		butter.slideParticles = Particles("Slide Particles", butter.transform);
		AddLeftover(butter.transform, 1, "Butter Smear");

		// A dough ball rolls to a stop.
		DoughBall dough = Thrown<DoughBall>("Dough Ball", 2, 0.6f, mask);
		dough.throwAngle = new Vector3(0, 0.5f, 1);
		dough.throwForce = 0.8f;

		// The egg rolls, cracks on its second wall hit and leaves its yolk.
		Egg egg = Thrown<Egg>("Egg", 3, 0.5f, mask);
		// The yolk and its puddle start hidden under the egg.
		GameObject yolk = Model("Yolk", egg.transform).gameObject;
		Model("Yolk Puddle", yolk.transform);
		yolk.SetActive(false);
		egg.throwAngle = new Vector3(0, 0.3f, 1);
		egg.throwForce = 1;
		egg.maxWallHits = 1;
		Parts.Audio(egg.gameObject, Parts.Clip("Egg Roll"), true);
		egg.hitSnd = RandomSound("Hit Sound", egg.transform, "Egg Hit 0", "Egg Hit 1");
		AddLeftover(egg.transform, 2, "Shell", "Yolk");

		// The shaker rolls ahead or stands where thrown back, and bursts into a cloud of salt, or of
		// pepper when charged. The cloud waits inactive as child 0.
		Salt salt = Thrown<Salt>("Salt", 4, 0.4f, mask);
		GameObject cloud = Model("Salt Explosion", salt.transform).gameObject;
		// The cloud is a trigger on the Items layer, so karts meet it through their item trigger,
		// the same way they meet any item.
		cloud.layer = Game.Items;
		cloud.AddComponent<BoxCollider>().isTrigger = true;
		Model("Small Cloud", cloud.transform);
		SaltExplosion explosion = cloud.AddComponent<SaltExplosion>();
		explosion.saltMat = Parts.Material("Salt Cloud");
		explosion.pepperMat = Parts.Material("Pepper Cloud");
		explosion.pepperStunTime = 3;
		cloud.SetActive(false);
		salt.slides = true;
		salt.moveSpeed = 20;
		salt.throwForce = 1;
		salt.saltMat = Parts.Material("Salt");
		salt.pepperMat = Parts.Material("Pepper");
		Parts.Audio(salt.gameObject, Parts.Clip("Salt Roll"), true);
		Parts.Add<TrailRenderer>("Trail", salt.transform).sharedMaterial = Parts.Material("Salt Trail");
		AddLeftover(salt.transform, 1, "Salt Pile", "Pepper Pile");

		// Syrup is dropped behind unless aimed ahead, and sets into a puddle.
		Syrup syrup = Thrown<Syrup>("Syrup", 5, 0.6f, mask);
		syrup.throwsBack = true;
		syrup.throwAngle = new Vector3(0, 0.5f, 1);
		syrup.throwForce = 0.6f;
		Parts.Audio(syrup.gameObject, Parts.Clip("Syrup Splat"));
		AddLeftover(syrup.transform, 1);

		// The first use holds the shield round the kart, the second throws it.
		Shield shield = Thrown<Shield>("Shield", 6, 1, mask);
		shield.multiUse = true;
		shield.throwAngle = new Vector3(0, 1, 1);
		shield.throwForce = 1;
		shield.localOffset = new Vector3(0, 0.6f, 0);

		// Salt gets its own holder because it swaps between the salt and pepper materials when
		// charged.
		HeldItem saltHolder = Holder<HeldItem>("Salt", 4, 1, 1);
		saltHolder.unchargedMat = Parts.Material("Salt");
		saltHolder.chargedMat = Parts.Material("Pepper");
		// The mug and the burner have no thrown prefab. They are marked notThrown, and their
		// entries pass null for the used item.
		MugBoost mug = Holder<MugBoost>("Mug", 7, 1, 3);
		mug.notThrown = true;
		mug.boostForce = 1.5f;
		BurnerBoost burner = Holder<BurnerBoost>("Burner", 8, 1, 1);
		burner.notThrown = true;
		burner.burnTime = 3;
		burner.burnTimeCharged = 5;

		// positionChances by race place, first to eighth: attacks up front, boosts at the back.
		ItemPrefab[] items =
		{
			Entry(berry, Holder<HeldItem>("Blueberry", 0, 3, 5), 1, 0.9f, 0.8f, 0.7f, 0.5f, 0.4f, 0.3f, 0.2f),
			Entry(butter, Holder<HeldItem>("Butter", 1, 1, 2), 0.6f, 0.7f, 0.8f, 0.8f, 0.7f, 0.6f, 0.5f, 0.4f),
			Entry(dough, Holder<HeldItem>("Dough Ball", 2, 1, 3), 0.8f, 0.7f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f),
			Entry(egg, Holder<HeldItem>("Egg", 3, 1, 2), 0.3f, 0.5f, 0.7f, 0.8f, 0.8f, 0.7f, 0.6f, 0.5f),
			Entry(salt, saltHolder, 0, 0.1f, 0.3f, 0.5f, 0.6f, 0.7f, 0.8f, 0.8f),
			Entry(syrup, Holder<HeldItem>("Syrup", 5, 1, 2), 0.9f, 0.8f, 0.6f, 0.5f, 0.4f, 0.3f, 0.2f, 0.1f),
			Entry(shield, Holder<HeldItem>("Shield", 6, 2, 2), 0.8f, 0.6f, 0.5f, 0.4f, 0.3f, 0.3f, 0.2f, 0.2f),
			Entry(null, mug, 0.1f, 0.3f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1),
			Entry(null, burner, 0, 0, 0.1f, 0.2f, 0.4f, 0.6f, 0.8f, 1),
		};
		// The flag goes back before the ItemManager is added, so only the items and holders are
		// made under it.
		Host.makingAssets = making;

		ItemManager im = Parts.Add<ItemManager>("Item Manager", parent);
		im.items = items;
		im.poolSize = 8;
		return im;
	}

	/// <summary>A thrown item: its box on the Items layer, a body and a mesh.</summary>
	static T Thrown<T>(string name, int type, float size, int mask) where T : Item
	{
		// Model with no parent makes the item a root object; the object, its mesh and its material
		// all share the item's name.
		GameObject go = Model(name, null).gameObject;
		go.layer = Game.Items;
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>().size = Vector3.one * size;
		T item = go.AddComponent<T>();
		// This must equal the holder's itemType and the item's index in the list built in Items:
		// berry 0 through shield 6.
		item.typeIndex = type;
		item.throwable = true;
		item.maxFallSpeed = 20;
		item.groundMask = mask;
		return item;
	}

	/// <summary>What the item leaves: a burst per effect and its marks, hidden until played.</summary>
	static void AddLeftover(Transform item, int effects, params string[] marks)
	{
		Leftover left = Parts.Add<Leftover>("Leftover", item);
		left.effects = new ParticleSystem[effects];
		// The bursts are named Burst 0, Burst 1 and so on, and stored in that order.
		for (int i = 0; i < effects; i++) left.effects[i] = Particles("Burst " + i, left.transform);
		// Each mark is a model named after its string. A call with no marks, as for syrup, leaves
		// an empty array.
		left.marks = System.Array.ConvertAll(marks, m => Model(m, left.transform).gameObject);
		foreach (GameObject mark in left.marks) mark.SetActive(false);
	}

	/// <summary>What the driver holds: the holder with its mesh as child 0.</summary>
	static T Holder<T>(string name, int type, int uses, int chargedUses) where T : HeldItem
	{
		T held = Parts.Add<T>(name, null);
		Model(name + " Held", held.transform);
		held.itemType = type;
		held.uses = uses;
		held.chargedUses = chargedUses;
		// The throw clip takes the holder's name plus " Throw".
		held.throwclip = Parts.Clip(name + " Throw");
		return held;
	}

	static ItemPrefab Entry(Item used, HeldItem holder, params float[] chances)
	{
		// Unity's object test turns a null used item into a null usedItem. The chances array is
		// stored as given, one value per race place; the blueberry, for example, has 1 in first
		// place and 0.2 in eighth.
		return new ItemPrefab { usedItem = used ? used.gameObject : null, holder = holder.gameObject, positionChances = chances };
	}
}
