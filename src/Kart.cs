/*
 * Simulates a physics-driven kart on a Rigidbody and turns input into motion, drifting, boosts,
 * items, spin-outs, respawns and lap counting. Each fixed step it raycasts the wheels (or four
 * corner points when no wheel hits), tilts the rotator child to the ground, then applies
 * suspension, grip, drive and boost forces and yaws the rotator by the steering rate. Input
 * arrives through the Set/Press methods and is read in Update, which starts hops and drifts,
 * spends boost charge, uses items and turns pending setJust* flags into one-frame just* flags.
 * Coroutines run spin-outs and respawns, and trigger and collision callbacks handle pickups, laps,
 * boost pads and walls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Kart : MonoBehaviour {

	public KartPreset preset;

	[System.NonSerialized]
	public Rigidbody rb;
	[System.NonSerialized]
	public WaypointChecker wp;
	/// <summary>
	/// First child of this transform; the physics heading and ground alignment live here, and its
	/// first child is the visual mesh.
	/// </summary>
	[System.NonSerialized]
	public Transform rotator;

	/// <summary>
	/// Maps the throttle input, plus boost, to a target forward speed; by default 0..1 gives 0..20.
	/// </summary>
	public AnimationCurve speedCurve = AnimationCurve.EaseInOut( 0, 0, 1, 20 );
	public float acceleration = 1;
	/// <summary>
	/// Maps absolute forward speed to the yaw applied each fixed step, in degrees, because
	/// RotateAround takes degrees.
	/// </summary>
	public AnimationCurve steerCurve = AnimationCurve.EaseInOut( 0, 0, 20, 1 );

	/// <summary>
	/// Steering multiplier used while the kart has no wheel contact.
	/// </summary>
	public float airSteer = 0.3f;

	[System.NonSerialized]
	public Vector3 forwardDir;

	public Collider itemCol;

	Transform visualMesh;

	float targetInput = 0;
	/// <summary>
	/// Velocity in rotator space, refreshed at the start of each fixed step: z is forward speed and
	/// x is sideways slip.
	/// </summary>
	[System.NonSerialized]
	public Vector3 localVel = Vector3.zero;
	[System.NonSerialized]
	public float velMag;
	float targetTurnSpeed;
	[System.NonSerialized]
	public float steerFactor = 0;
	float bounceTurnSpeed;

	public KartWheel[] wheels;
	public LayerMask wheelCastMask;
	/// <summary>
	/// Per-wheel ground hit points, reallocated every fixed step so any entry without a hit stays
	/// Vector3.zero.
	/// </summary>
	Vector3[] groundPoints;
	public float springForce = 20;
	public float springDampening = 1;
	[System.NonSerialized]
	public bool grounded;
	bool wasGrounded;
	[System.NonSerialized]
	public bool airGrounded;
	/// <summary>
	/// Running average of hit distance over suspension length, clamped 0..1; the spring pushes with
	/// 1 minus this, so it pushes harder the closer the ground is.
	/// </summary>
	float compression = 0;
	Vector3 groundNormal = Vector3.zero;

	Vector3 targetForward = Vector3.forward;
	Vector3 targetUp = Vector3.up;

	/// <summary>
	/// Two opposite corners in rotator space; the four corner cast points swap x between them, with
	/// point 1 taking x from cornerCast1 and point 3 taking x from cornerCast0.
	/// </summary>
	public Vector3 cornerCast0;
	public Vector3 cornerCast1;
	public float cornerCastDistance = 1;
	Vector3[] cornerCastPoints;

	/// <summary>
	/// Set to 0.1 on a hop and counted down each fixed step; while above zero it drives the upward
	/// hop force and holds off landing logic.
	/// </summary>
	float jumpTime;
	[System.NonSerialized]
	public bool jumped;
	/// <summary>
	/// Set once a fixed step finds neither wheel nor corner ground; a landing boost needs both this
	/// and jumped.
	/// </summary>
	[System.NonSerialized]
	public bool leftGroundJump;
	float airTime = 0;

	public float sidewaysFriction = 10;
	public float maxFallSpeed = 30;

	[System.NonSerialized]
	public bool burnout;

	[System.NonSerialized]
	public bool drifting = false;
	[System.NonSerialized]
	public int driftDir = 0;
	/// <summary>
	/// Cleared once a drift direction has been chosen, so a new direction needs the drift button
	/// released first.
	/// </summary>
	bool driftReleased = true;
	public float minDriftAngle = 0.5f;
	public float maxDriftAngle = 1.5f;
	public float driftSwingDuration = 0.5f;
	/// <summary>
	/// Counts down from driftSwingDuration when a drift starts; while above zero it adds a sideways
	/// swing push against driftDir.
	/// </summary>
	private float driftSwingTime = 0;
	public float driftSwingForce = 1;

	/// <summary>
	/// Drift boosts spent in the current drift; reaching maxBoosts cancels further charging.
	/// </summary>
	int boostCount = 0;

	/// <summary>
	/// Boost charge from 0 to 1, filled during a grounded drift or on the start line with throttle
	/// held; releasing at 0.5 or more boosts, and reaching 1 counts as a failure.
	/// </summary>
	[System.NonSerialized]
	public float boostTime = 0;
	/// <summary>
	/// Cleared when a failed boost is announced and set again when the drift button is released, so
	/// each press reports at most one failure.
	/// </summary>
	bool validBoost = true;
	/// <summary>
	/// Set by CancelBoost; blocks drift charging until the drift ends and the flag is reset.
	/// </summary>
	bool boostFailed = false;
	public float boostPower = 1;
	public int maxBoosts = 3;
	public float boostRate = 1;
	/// <summary>
	/// Decays by one per second; it is added to the speed curve input and also pushes forward
	/// directly.
	/// </summary>
	[System.NonSerialized]
	public float boostForce = 0;
	bool boostPadUsed = false;
	float boostPadTimer = 0;
	/// <summary>
	/// While above zero: full throttle, boostForce held at 2 or more, pepper stun cleared,
	/// spin-outs ignored, and karts hit are spun out.
	/// </summary>
	[System.NonSerialized]
	public float burnTimer = 0;

	/// <summary>
	/// Highest friction and speed among grounded wheel surfaces; both are zero after a step with no
	/// wheel contact.
	/// </summary>
	float maxGroundFriction = 1;
	float maxGroundSpeed = 1;

	/// <summary>
	/// One-frame flags for readers in Update; code elsewhere raises the matching setJust* field and
	/// the next Update shows it for that frame only.
	/// </summary>
	[System.NonSerialized]
	public bool justBoosted = false;
	[System.NonSerialized]
	public bool justFailedBoost = false;
	bool setJustBoosted = false;
	bool setJustFailedBoost = false;

	public Transform steeringWheel;

	[System.NonSerialized]
	public ItemManager im;
	[System.NonSerialized]
	public HeldItem[] heldItems;
	/// <summary>
	/// Index into heldItems of the item held, or -1 for none.
	/// </summary>
	[System.NonSerialized]
    public int itemType = -1;
    ItemLaunchProperties launchProps = new ItemLaunchProperties();
	/// <summary>
	/// -1 when idle; otherwise the seconds left before GetItem awards an item.
	/// </summary>
	[System.NonSerialized]
    public float itemCycleTime = -1;

	[System.NonSerialized]
	public bool charged = false;
	/// <summary>
	/// Clamped to 0..10 each fixed step; a full 10 sets charged, which raises the speed input by 10
	/// percent.
	/// </summary>
	[System.NonSerialized]
	public int doughBits = 0;
	[System.NonSerialized]
	public bool spinningOut = false;
	float landTiltFactor = 0;
	[System.NonSerialized]
	public float pepperStunTime = 0;
	Vector3 spinForward = Vector3.forward;
	Vector3 spinUp = Vector3.up;
	int finishPos = -1;

	[System.NonSerialized]
	public Shield shield;

	public Transform directionalShadow;
	Vector3 shadowOffset;

	[System.NonSerialized]
	public bool isAi;
	[System.NonSerialized]
	public float accelInput = 0;
	[System.NonSerialized]
	public float brakeInput = 0;
	[System.NonSerialized]
	public float steerInput = 0;
	[System.NonSerialized]
	public float verticalInput = 0;
	[System.NonSerialized]
	public bool driftButton = false;
	[System.NonSerialized]
	public bool driftButtonDown = false;
	[System.NonSerialized]
	public bool boostButtonDown = false;
	[System.NonSerialized]
	public bool itemButtonDown = false;

	[System.NonSerialized]
	public bool respawning = false;
	/// <summary>
	/// Larger of the two bounds checks: 1 shows the player's warning and 2 respawns the kart.
	/// </summary>
	[System.NonSerialized]
	public int respawnState = 0;

	[System.NonSerialized]
	public int lap = 0;

	[System.NonSerialized]
	public UnityEvent finalLapEvent = new UnityEvent();
	float finishLineTouchTime = 0;
	[System.NonSerialized]
	public bool finishedLap = false;
	[System.NonSerialized]
	public bool finishedRace = false;

	[System.NonSerialized]
	public int racePosition;
	/// <summary>
	/// Lap count plus lap progress, both times 100; lap 2 at progress 0.4 gives 240.
	/// </summary>
	[System.NonSerialized]
	public float racePositionValue;
	
	public Vector3 seatPos;
	[System.NonSerialized]
	public Character myChar;

	[System.NonSerialized]
	public bool justJumped = false;
	[System.NonSerialized]
	public bool justGrounded = false;
	float forwardTilt;
	float sideTilt;

	[System.NonSerialized]
	public int justUsedItem = 0;

	[System.NonSerialized]
	public bool justHitSomeone = false;
	[System.NonSerialized]
	public bool justHitWall = false;
	float wallHitTime = 0;

	KartAudio aud;
	[System.NonSerialized]
	public KartEffects effects;

	public MeshRenderer[] bodyMeshes;
	public MeshRenderer[] wheelMeshes;

	public bool waitingToStart = false;
	[System.NonSerialized]
	public bool failedStartBoost = false;

	public SpriteRenderer mapIcon;
	[System.NonSerialized]
	public Transform miTr;

	// Use this for initialization
	void Start () {
		// Expects the hierarchy root, then rotator as child 0, then visual mesh as child 0 of
		// that.
		rb = GetComponent<Rigidbody>();
		wp = GetComponent<WaypointChecker>();

		rotator = transform.GetChild(0);
		visualMesh = rotator.GetChild(0);

		cornerCastPoints = new Vector3[4];

		shadowOffset = directionalShadow.localPosition;

		im = FindObjectOfType<ItemManager>();

		// One holder is spawned for each item type, so itemType indexes both heldItems and
		// im.items.
		heldItems = new HeldItem[im.items.Length];
        for (int i = 0; i < heldItems.Length; i++) {
            GameObject newItem = Instantiate(im.items[i].holder, Vector3.zero, Quaternion.identity);
            heldItems[i] = newItem.GetComponent<HeldItem>();
            heldItems[i].launchKart = this;
        }

		// The AI flag is read once here from the AI component's enabled state.
		if (GetComponent<KartInputAI>()) {
			isAi = GetComponent<KartInputAI>().enabled;
		}

		if (preset) {
			myChar = Instantiate(preset.character).GetComponent<Character>();
		}
		if (myChar) {
			myChar.myKart = this;
			myChar.transform.parent = visualMesh;
			// Places the character so its buttPos lands on seatPos in the visual mesh's space.
			myChar.transform.localPosition = seatPos - myChar.buttPos;
			myChar.transform.localRotation = Quaternion.LookRotation(myChar.forwardDir, Vector3.up);
		}

		aud = GetComponent<KartAudio>();
		effects = GetComponent<KartEffects>();

		// Runs after aud is fetched because the preset writes to the audio component.
		ApplyPreset();
	}

	/// <summary>
	/// Copies handling, materials, sounds and the map icon from the preset onto this kart.
	/// </summary>
	void ApplyPreset () {
		// AI karts keep their own inspector curves, friction and drift values; the rest comes from
		// the preset for every kart.
		if (!isAi) {
			speedCurve = preset.speedCurve;
			steerCurve = preset.steerCurve;
			sidewaysFriction = preset.sidewaysFriction;
			minDriftAngle = preset.minDriftAngle;
			maxDriftAngle = preset.maxDriftAngle;
			driftSwingDuration = preset.driftSwingDuration;
			driftSwingForce = preset.driftSwingForce;
		}

		rb.mass = preset.mass;
		acceleration = preset.acceleration;
		airSteer = preset.airSteer;
		springForce = preset.springForce;
		springDampening = preset.springDampening;
		boostPower = preset.boostPower;
		maxBoosts = preset.maxBoosts;
		boostRate = preset.boostRate;
		foreach (MeshRenderer m in bodyMeshes) {
			m.sharedMaterial = preset.bodyMat;
		}
		foreach (MeshRenderer m in wheelMeshes) {
			m.sharedMaterial = preset.wheelMat;
		}
		TireMarkCreate[] marks = GetComponentsInChildren<TireMarkCreate>();
		foreach (TireMarkCreate m in marks) {
			// Only material slot 0 of each tire mark creator is replaced.
			m.tireMarkMaterials[0] = preset.tireMarkMat;
		}

		aud.engineSnd.clip = preset.engineSnd;
		aud.minPitch = preset.minPitch;
		aud.maxPitch = preset.maxPitch;

		mapIcon.sprite = preset.charIcon;

		miTr = mapIcon.transform;
		miTr.localScale = Vector3.one * 10;
		// After unparenting, the icon no longer moves with the kart; miTr gives other code its
		// transform.
		miTr.parent = null;
	}

	/// <summary>
	/// Runs the physics for one step: timers, ground detection, alignment, steering, then forces,
	/// in that order because later steps read the ground state found earlier.
	/// </summary>
	void FixedUpdate () {
		velMag = rb.velocity.magnitude;
		localVel = rotator.InverseTransformDirection ( rb.velocity );
		forwardDir = rotator.forward;

		// burnTimer forces full throttle; otherwise throttle minus brake, in -1..1.
		targetInput = burnTimer > 0 ? 1 : accelInput - brakeInput;
		float targetAccel = 0;
		if (!waitingToStart) {
			// Curve input example: full throttle, charged, boostForce 1 and no brake gives 1.1 + 1
			// = 2.1; brake only scales boost down to 0.2 of it at full brake.
			targetAccel = speedCurve.Evaluate (targetInput * (pepperStunTime > 0 ? 0.5f : 1) * (charged ? 1.1f : 1) + boostForce * Mathf.Clamp01 (1.2f - brakeInput));
			// maxGroundSpeed here still holds the previous step's value because it is reset and
			// recomputed below; it is zero after an airborne step, which removes the drive target.
			targetAccel *= maxGroundSpeed * Mathf.Clamp (burnTimer, 1, 1.3f);
			failedStartBoost = false;
		} else {
			// Holds the kart in place on the start line by cancelling horizontal velocity; holding
			// throttle charges the start boost and releasing resets it.
			rb.AddForce(new Vector3(-rb.velocity.x, 0, -rb.velocity.z) * 100, ForceMode.Acceleration);

			if (accelInput > 0) {
				if (!failedStartBoost) {
					boostTime = Mathf.Clamp01(boostTime + boostRate * Time.fixedDeltaTime);
				}
			} else {
				boostTime = 0;
				failedStartBoost = false;
			}
		}
		
		grounded = false;
		airGrounded = false;

		bool firstGround = true;
		compression = 0;
		groundNormal = Vector3.zero;

		groundPoints = new Vector3[wheels.Length];

		// Builds the four corner cast points from the two corners, in rotator space.
		cornerCastPoints [0] = rotator.TransformPoint ( cornerCast0 );
		cornerCastPoints [1] = rotator.TransformPoint ( cornerCast1.x, cornerCast0.y, cornerCast0.z );
		cornerCastPoints [2] = rotator.TransformPoint ( cornerCast1 );
		cornerCastPoints [3] = rotator.TransformPoint ( cornerCast0.x, cornerCast1.y, cornerCast1.z );

		jumpTime = Mathf.Max(0, jumpTime - Time.fixedDeltaTime);
		driftSwingTime = Mathf.Max(0, driftSwingTime - Time.fixedDeltaTime);
		burnTimer = Mathf.Max(0, burnTimer - Time.fixedDeltaTime);
		// Burning keeps boostForce at 2 or more; otherwise it falls by one per second to zero.
		boostForce = burnTimer > 0 ? Mathf.Max(boostForce, 2) : Mathf.Max(0, boostForce - Time.fixedDeltaTime);
		bounceTurnSpeed = Mathf.Lerp(bounceTurnSpeed, 0, 20 * Time.fixedDeltaTime);
		landTiltFactor = Mathf.Max(0, landTiltFactor - Time.fixedDeltaTime);
		// Reset so the wheel loop below can take the maximum over the grounded wheels.
		maxGroundFriction = 0;
		maxGroundSpeed = 0;

		doughBits = Mathf.Clamp(doughBits, 0, 10);
		charged = doughBits == 10;
		pepperStunTime = burnTimer > 0 ? 0 : Mathf.Max(0, pepperStunTime - Time.fixedDeltaTime);

		finishLineTouchTime = Mathf.Max(0, finishLineTouchTime - Time.fixedDeltaTime);
		wallHitTime = Mathf.Max(0, wallHitTime - Time.fixedDeltaTime);
		boostPadTimer = Mathf.Max(0, boostPadTimer - Time.fixedDeltaTime);

		RaycastHit hit;
		for (int i = 0; i < wheels.Length; i++) {
			KartWheel wheel = wheels [i];
			// Each ray starts where the wheel will be after this step's velocity and casts down
			// the rotator's up axis for the wheel's suspension length.
			if (Physics.Raycast (wheel.transform.position + rb.velocity * Time.fixedDeltaTime, -rotator.up, out hit, wheel.suspensionDistance, wheelCastMask)) {
				grounded = true;
				wheel.grounded = true;
				wheel.localVel = wheel.transform.InverseTransformDirection (rb.velocity);

				wheel.contactPoint = hit.point;
				wheel.contactNormal = hit.normal;
				wheel.contactTr = hit.transform;
				wheel.contactDistance = hit.distance;

				// Surfaces without a ground surface component count as type 0 with friction and
				// speed 1.
				if (hit.collider.GetComponent<GroundSurfaceInstance> ()) {
					wheel.surfaceType = hit.collider.GetComponent<GroundSurfaceInstance> ().surfaceType;
					wheel.surfaceFriction = GroundSurfaceMaster.surfaceTypesStatic [wheel.surfaceType].friction;
					wheel.surfaceSpeed = GroundSurfaceMaster.surfaceTypesStatic [wheel.surfaceType].speed;
				} else {
					wheel.surfaceType = 0;
					wheel.surfaceFriction = 1;
					wheel.surfaceSpeed = 1;
				}

				maxGroundFriction = Mathf.Max (maxGroundFriction, wheel.surfaceFriction);
				maxGroundSpeed = Mathf.Max (maxGroundSpeed, wheel.surfaceSpeed);

				// The average is a running one, so later wheels weigh more: ratios 0.2, 0.4, 0.6
				// give 0.3 then 0.45 rather than 0.4.
				if (firstGround) {
					firstGround = false;
					compression = Mathf.Clamp01 ( hit.distance / wheel.suspensionDistance );
					groundNormal = hit.normal;
				} else {
					compression = (compression + Mathf.Clamp01 ( hit.distance / wheel.suspensionDistance )) * 0.5f;
					groundNormal += hit.normal;
				}

				groundPoints[i] = hit.point;
			} else {
				wheel.grounded = false;
				wheel.surfaceType = 0;
			}
		}

		firstGround = true;

		// Corner casts run only when no wheel hit; they fill the same groundPoints indices 0..3
		// and set airGrounded rather than grounded.
		if (!grounded) {
			for (int i = 0; i < cornerCastPoints.Length; i++) {
				if (Physics.Raycast (cornerCastPoints[i] + rb.velocity * Time.fixedDeltaTime, -rotator.up, out hit, cornerCastDistance, wheelCastMask)) {
					airGrounded = true;
					if (firstGround) {
						firstGround = false;
						groundNormal = hit.normal;
					} else {
						groundNormal += hit.normal;
					}

					groundPoints [i] = hit.point;
				}
			}
		}

		// With four hit points and no hop, the normal combines two triangle cross products, the
		// second subtracted; otherwise the summed hit normals stay.
		if (groundPoints [0] != Vector3.zero && groundPoints [1] != Vector3.zero && groundPoints [2] != Vector3.zero && groundPoints [3] != Vector3.zero && !jumped) {
			groundNormal = Vector3.Cross (groundPoints [0] - groundPoints [1], groundPoints [0] - groundPoints [2]);
			groundNormal -= Vector3.Cross (groundPoints [3] - groundPoints [2], groundPoints [3] - groundPoints[1]);
		}

		// Normalizing gives the average direction; with no hits it stays zero.
		groundNormal.Normalize ();

		if ( grounded || airGrounded ) {
			// Leans the rotator toward the ground, 20 percent per step on wheels and 10 on
			// corners; if d = dot(velocity direction, normal) times 10 reaches 0.9 the rate is
			// scaled by (1 - d) squared, so at dot 0.095 it is 0.0025 and at 0.1 or more it stops.
			rotator.rotation = Quaternion.Lerp (rotator.rotation, Quaternion.LookRotation ( Vector3.ProjectOnPlane ( forwardDir, groundNormal ).normalized, groundNormal ), (grounded ? 0.2f : 0.1f) * (Vector3.Dot(rb.velocity.normalized, groundNormal) * 10 < 0.9f ? 1 : Mathf.Pow(1 - Mathf.Clamp01(Vector3.Dot(rb.velocity.normalized, groundNormal) * 10), 2)) * Time.timeScale);
		}

		// Burnout needs ground, forward speed under 5 and both pedals above 0.9; the kart then
		// spins in place from the steering input.
		burnout = grounded && Mathf.Abs (localVel.z) < 5f && accelInput > 0.9f && brakeInput > 0.9f;

		if (burnout) {
			targetAccel = 1;
			targetTurnSpeed = steerInput;
		} else if (drifting && driftDir != 0 && grounded) {
			// Drift turn rate blends min to max drift angle by |steer + driftDir| / 2: steering
			// into the drift gives max, steering against gives min, neutral gives halfway.
			targetTurnSpeed = steerCurve.Evaluate (Mathf.Abs (localVel.z)) * Mathf.Lerp (minDriftAngle, maxDriftAngle, Mathf.Abs ((steerInput + driftDir) * 0.5f)) * driftDir;
		} else {
			// Steering flips in reverse via the sign of forward speed and uses airSteer unless
			// grounded or hopping over corner ground.
			targetTurnSpeed = steerCurve.Evaluate (Mathf.Abs (localVel.z)) * steerInput * Mathf.Sign (localVel.z) * (grounded || (jumped && airGrounded && !leftGroundJump) ? 1 : airSteer);
		}

		// Visual steer is eased toward its target: in a drift -steer - driftDir, otherwise steer
		// scaled by 5 / speed clamped 0.5..1, so 10 m/s halves it.
		float targetVisualSteer = (drifting && driftDir != 0 ? -steerInput - driftDir : steerInput * Mathf.Clamp (5 / Mathf.Abs(localVel.z), 0.5f, 1));
		steerFactor = Mathf.Lerp (steerFactor, targetVisualSteer, 0.1f);

		if ( grounded || ( jumped && airGrounded && !leftGroundJump ) ) {
			// Grip removes sideways slip scaled by friction; during the swing window it adds a
			// push of up to 100 times driftSwingForce against driftDir.
			rb.AddForce (rotator.right * (-localVel.x * sidewaysFriction * maxGroundFriction - Mathf.Clamp01(driftSwingTime) * driftDir * 100 * driftSwingForce), ForceMode.Acceleration);
		}

		if ( grounded ) {

			Vector3 localVelocity = rotator.InverseTransformDirection ( rb.velocity );
			// Spring along the ground normal, reduced by damping times local vertical speed
			// clamped to -1..1.
			rb.AddForce ( groundNormal * springForce * (1 - compression - springDampening * Mathf.Clamp(localVelocity.y, -1, 1)), ForceMode.Acceleration );

			// Landing logic waits until the hop force has ended; a landing after a real hop boosts
			// by boostPower times air time capped at 2 seconds.
			if ( jumpTime == 0 ) {
				if (jumped && leftGroundJump) {
					AddBoost(boostPower * Mathf.Min(2, airTime), Mathf.Clamp01(boostForce) * 2);
				}

				jumped = false;

				// Adds downforce once compression passes 0.7, up to 1.5 times springForce at 1,
				// scaled by how level the ground is.
				rb.AddForce ( -groundNormal * springForce * Mathf.Clamp01(compression - 0.7f) * 5 * Mathf.Clamp01(Vector3.Dot(groundNormal, Vector3.up)), ForceMode.Acceleration );

				if (drifting && driftDir != 0 && !boostFailed) {
					boostTime = Mathf.Clamp01(boostTime + boostRate * Time.fixedDeltaTime);
				}
			}

			// A landing after leaving the ground sets landTiltFactor to the air time, capped at 1.
			if (airTime > 0 && leftGroundJump) {
				landTiltFactor = Mathf.Min (airTime, 1);
			}
			airTime = 0;

			if (!spinningOut) {
				// Drive force is (target - forward speed) times acceleration when speeding up in
				// the same direction, times 1.2 when input opposes motion, times 0.2 when coasting
				// unless faster than the target, and up to halved on steep climbs; target 20 at
				// speed 10 with acceleration 1.5 gives 15.
				rb.AddForce ( forwardDir * (targetAccel - localVel.z) * (Mathf.Abs(targetAccel) > Mathf.Abs(localVel.z) && System.Math.Sign(targetAccel) == System.Math.Sign(localVel.z) ? acceleration : 1) * maxGroundFriction * (Mathf.Sign(targetInput) != Mathf.Sign(localVel.z) ? 1.2f : 1) * (targetInput == 0 && (!(Mathf.Abs(localVel.z) > Mathf.Abs(targetAccel)) || System.Math.Sign(targetAccel) != System.Math.Sign(localVel.z)) ? 0.2f : 1) * Mathf.Clamp01(1.5f - Vector3.Dot(forwardDir * Mathf.Sign(targetAccel), Vector3.up)), ForceMode.Acceleration );
			}

		} else if ( !airGrounded ) {
			// Fully airborne: slowly levels to world up and counts air time; leftGroundJump is set
			// here even without a hop.
			rotator.rotation = Quaternion.Lerp (rotator.rotation, Quaternion.LookRotation ( Vector3.ProjectOnPlane ( forwardDir, Vector3.up ).normalized, Vector3.up ), 0.01f * Time.timeScale);

			leftGroundJump = true;
			airTime += Time.fixedDeltaTime;

		} else if ( jumped && jumpTime == 0 ) {
			// Hopping over corner-only ground after the hop force ends presses the kart down onto
			// it.
			rb.AddForce (-groundNormal * 10 * Mathf.Clamp01(Vector3.Dot(groundNormal, Vector3.up)), ForceMode.Acceleration);
		}

		// Boost pushes forward at up to 10 on the ground and 5 in the air.
		rb.AddForce ( forwardDir * Mathf.Clamp01(boostForce) * (grounded ? 10 : 5), ForceMode.Acceleration );

		// Drift charge and boost count reset whenever the kart is not on the ground mid-drift,
		// except while waiting to start.
		if ((!grounded || !drifting || driftDir == 0) && !waitingToStart) {
			boostTime = 0;
			boostFailed = false;
			boostCount = 0;
		}

		// Overcharging or spending all boosts cancels charging; only overcharge while validBoost
		// raises the failure flag.
		if (boostTime >= 1 || boostCount > maxBoosts - 1) {
			if (validBoost && boostTime >= 1)
				setJustFailedBoost = true;
			CancelBoost();
		}

		if (drifting && driftDir != 0) {
			// The visual mesh yaws by half the drift angle, in radians.
			targetForward = new Vector3 (Mathf.Sin ( Mathf.Lerp (minDriftAngle, maxDriftAngle, Mathf.Abs ((steerInput + driftDir) * 0.5f)) * driftDir * 0.5f ), 0, Mathf.Cos ( Mathf.Lerp (minDriftAngle, maxDriftAngle, Mathf.Abs ((steerInput + driftDir) * 0.5f)) * driftDir * 0.5f ));
		} else if (!grounded && driftButton) {
			// In the air with drift held, the mesh previews a turn of half minDriftAngle times
			// steer.
			targetForward = new Vector3 (Mathf.Sin ( minDriftAngle * steerInput * 0.5f ), 0, Mathf.Cos ( minDriftAngle * steerInput * 0.5f ));
		} else {
			targetForward = Vector3.forward;
		}

		// boostForce above 1 raises the nose, up to 0.5 at boostForce 1.5.
		forwardTilt = Mathf.Clamp(boostForce - 1, 0, 0.5f);

		targetUp = new Vector3 (sideTilt, 1 - Mathf.Abs (sideTilt), 0);

		targetForward = new Vector3 (targetForward.x, targetForward.y + forwardTilt, targetForward.z);

		if (!spinningOut)
		{
			visualMesh.localRotation = Quaternion.Lerp(visualMesh.localRotation, Quaternion.LookRotation(targetForward, targetUp), 0.1f * Time.timeScale);
			// Lifts the mesh by twice how far it tilts from the rotator's up axis.
			visualMesh.localPosition = Vector3.up * (1 - Vector3.Dot(visualMesh.up, rotator.up)) * 2;

			// Turn pivot is the center while drifting, 0.4 ahead in a burnout and 0.6 behind
			// otherwise; wall bounce turn adds to the steering.
			rotator.RotateAround ( rotator.TransformPoint (0, 0, drifting ? 0 : burnout ? 0.4f : -0.6f), rotator.up, (targetTurnSpeed + bounceTurnSpeed) * Time.timeScale );
		} else {
			// During a spin-out the mesh follows the coroutine's spin vectors and horizontal
			// velocity is damped.
			visualMesh.localRotation = Quaternion.Lerp(visualMesh.localRotation, Quaternion.LookRotation(spinForward, spinUp), 0.5f);
			visualMesh.localPosition = Vector3.Lerp(visualMesh.localPosition, Vector3.zero, 0.5f);

			rb.AddForce(new Vector3(-rb.velocity.x, 0, -rb.velocity.z) * 2, ForceMode.Acceleration);
		}

		// Caps vertical speed in rotator space while not on wheels: local y of -40 with a cap of
		// 30 adds 70 upward.
		if ( Mathf.Abs( rotator.InverseTransformDirection ( rb.velocity ).y ) > maxFallSpeed && !grounded ) {
			rb.AddForce ( Vector3.up * (maxFallSpeed - rotator.InverseTransformDirection ( rb.velocity ).y), ForceMode.Acceleration);
		}

		if ( jumpTime > 0 ) {
			// Hop force fades with jumpTime: the first step gives 50, from 500 times 0.1.
			rb.AddForce ( rotator.up * 500 * jumpTime, ForceMode.Acceleration );
		}

		if (!respawning) {
			// The larger of the two checks wins; state 2 respawns at the waypoint checker's target
			// track point.
			respawnState = Mathf.Max (RespawnBoundsManager.BoundsContainsPoint (rotator.position), RespawnBoundsManager.PointIsInLevelBounds (rotator.position));
			if (!isAi) {
				Loader.respawnWarning = respawnState == 1;
			}
			if (respawnState == 2) {
				Respawn (wp.targetTrackPoint);
			}
		}

		// Keeps any held item deactivated after finishing.
		if (finishedRace && itemType > -1) {
			heldItems[itemType].Deactivate();
		}
	}

	void Update () {
		// Edge-detects landing from the grounded value set in FixedUpdate.
		justGrounded = grounded && !wasGrounded;
		wasGrounded = grounded;

		justUsedItem = 0;

		justBoosted = false;
		justFailedBoost = false;
		if (setJustBoosted) {
			justBoosted = true;
			setJustBoosted = false;
		}
		if (setJustFailedBoost) {
			justFailedBoost = true;
			setJustFailedBoost = false;
			validBoost = false;
		}

		racePositionValue = lap * 100 + wp.lapProgress * 100;

		justJumped = false;
		// A fresh drift press on the ground hops; it also re-arms boost pads.
		if ( driftButtonDown && grounded && !jumped ) {
			jumpTime = 0.1f;
			jumped = true;
			leftGroundJump = false;
			boostPadUsed = false;
			justJumped = true;
		}

		// Holding drift sets drifting, but a direction is chosen only on the ground after the hop
		// force ends; with no steering driftDir stays 0 until the button is released and pressed
		// again.
		if ( driftButton && driftReleased && !spinningOut ) {
			drifting = true;

			if ( grounded && jumpTime == 0 && driftDir == 0) {
				if (System.Math.Sign(steerInput) != 0) {
					driftDir = (int)Mathf.Sign (steerInput);
					driftSwingTime = driftSwingDuration;
				}
				driftReleased = false;
			}
		}

		// Drift ends on release, burnout, or forward speed under 10 minus 5 times throttle: 10
		// when coasting, 5 at full.
		if (!driftButton || burnout || localVel.z < 10 - 5 * Mathf.Clamp01 (targetInput)) {
			CancelDrift();
		}

		if (!driftButton) {
			driftReleased = true;
			validBoost = true;
		}

		// A charge of 0.5 or more boosts by charge times count times power, pushing by count: the
		// second boost at 0.8 with power 1 adds 1.6 and pushes 2.
		if ( boostButtonDown ) {
			if (boostTime >= 0.5f) {
				boostCount++;
				AddBoost(boostTime * boostCount * boostPower, boostCount);
				boostTime = 0;
			} else {
				if (validBoost && drifting && driftDir != 0 && boostTime > 0)
					setJustFailedBoost = true;
				CancelBoost ();
			}
		}

		if ( itemType > -1 && !spinningOut && itemButtonDown) {
			UseItem();
		}

		// Counts down from 2.63; pressing item once under 2 seconds remain skips to the award.
		if (itemCycleTime > -1) {
			itemCycleTime = Mathf.Max(0, itemCycleTime - Time.deltaTime);
			if (itemButtonDown && itemCycleTime < 2) {
				itemCycleTime = 0;
			}
			if (itemCycleTime == 0) {
				GetItem();
				itemCycleTime = -1;
			}
		}

		steeringWheel.localEulerAngles = new Vector3 (steeringWheel.localEulerAngles.x, steeringWheel.localEulerAngles.y, steerFactor * 110);

		directionalShadow.localPosition = rotator.localPosition + shadowOffset;

		// Button presses last one Update; PressBoost and PressItem set them again.
		boostButtonDown = false;
		itemButtonDown = false;
	}

	/// <summary>
	/// Adds lasting boost to the decaying boostForce and an instant velocity change along the
	/// heading.
	/// </summary>
	public void AddBoost (float boostToAdd, float pushForce) {
		boostForce += boostToAdd;
		rb.AddForce (forwardDir * pushForce, ForceMode.VelocityChange);
		setJustBoosted = true;
	}

	/// <summary>
	/// Clears the charge and blocks further charging, both in the drift and on the start line,
	/// until the blocking conditions reset.
	/// </summary>
	void CancelBoost () {
		boostTime = 0;
		boostFailed = true;
		boostCount = 0;
		failedStartBoost = true;
	}

	void CancelDrift () {
		drifting = false;
		driftDir = 0;
		driftSwingTime = 0;
	}
    /// <summary>
    /// Item launches from just above the rotator at kart speed plus 20, aimed by the sign of
    /// vertical input: -1, 0 or 1.
    /// </summary>
    void UseItem() {
        launchProps.launchPoint = rotator.position + Vector3.up * 0.1f;
        launchProps.launchRotation = rotator.rotation;
        launchProps.launchSpeed = velMag + 20;
        launchProps.launchCol = itemCol;
        launchProps.launchDir = System.Math.Sign (verticalInput );
        launchProps.kartVel = rb.velocity;
        launchProps.trans = visualMesh;
        launchProps.theKart = this;
        heldItems[itemType].Use(launchProps);
		aud.ItemSnd.PlayOneShot(heldItems[itemType].throwclip);
    }

    /// <summary>
    /// Does nothing while a cycle is already running.
    /// </summary>
    public void StartItemCycle() {
        if (itemCycleTime == -1) {
            itemCycleTime = 2.63f;
        }
    }

    /// <summary>
    /// Each item rolls uniformly from 0 to its chance for the current race position and the highest
    /// roll wins; if every roll is 0, item 0 is given.
    /// </summary>
    public void GetItem(){
        int itemToGet = 0;
        float chanceScore = 0;
        for(int i=0; i<im.items.Length; i++){
            float chanceRoll = Random.Range(0f, im.items[i].positionChances[racePosition]);
            if(chanceRoll >  chanceScore){
                chanceScore = chanceRoll;
                itemToGet = i;
            }
        }
        itemType = itemToGet;
        heldItems[itemToGet].Activate();
		if (!isAi) {
			GlobalControl.gotItem = true;
		}
    }

    public void SetUsedItemDirection(int dir){
        justUsedItem = dir;
    }

	public void HitSuccess () {
		justHitSomeone = true;
	}

	/// <summary>
	/// Ignored while burning or already spinning; a shield absorbs the hit instead, otherwise the
	/// kart loses 3 dough and its drift and boost.
	/// </summary>
	public void SpinOut (int spinType, int spinCount) {
		if (burnTimer == 0 && !spinningOut) {
			if (shield) {
				shield.Deactivate ();
				shield = null;
			} else {
				doughBits -= 3;

				CancelDrift();
				CancelBoost();

				StartCoroutine (SpinCycle (spinType, spinCount));
			}
		}
	}

	/// <summary>
	/// Spins the visual mesh for spinAmount full turns in a random direction, one step per fixed
	/// update.
	/// </summary>
	IEnumerator SpinCycle (int spinType, float spinAmount) {
		spinningOut = true;

		float spinDir = Mathf.Sign (0.5f - Random.value);
		float curSpin = 0;
		// Two turns give 4π radians.
		float maxSpin = spinAmount * Mathf.PI * 2;

		if (spinType > 0)
			rb.AddForce (Vector3.up * spinAmount * 2, ForceMode.VelocityChange);
		
		while (Mathf.Abs(curSpin) < maxSpin) {
			if (spinType > 0) {
				// Types above 0 launch upward and then, once past 80 percent of the spin, pull
				// down while vertical speed is above -10.
				if (rb.velocity.y > -10)
					rb.AddForce (Vector3.up * Mathf.Min (0, maxSpin * 0.8f - Mathf.Abs(curSpin)) * 5, ForceMode.Acceleration);
			}
			// Steps shrink near the end: 0.2 radians early, 0.025 in the last half radian.
			curSpin += spinDir * 0.05f * Mathf.Clamp (maxSpin - Mathf.Abs(curSpin), 0.5f, 4);
			switch(spinType){
				case 0:
					spinForward = new Vector3 (Mathf.Sin(curSpin), Mathf.Sin(curSpin * 2) * 0.1f, Mathf.Cos(curSpin));
					spinUp = new Vector3 (Mathf.Sin(curSpin * 2) * 0.1f, 1, Mathf.Cos(curSpin * 2) * 0.1f);
                break;
				case 1:
				spinUp = new Vector3 (Mathf.Sin(curSpin), Mathf.Cos(curSpin), 0);
                break;
                case 2:
                spinForward = new Vector3 (0, Mathf.Sin(curSpin), Mathf.Cos(curSpin));
				spinUp = new Vector3 (0, Mathf.Cos(curSpin), -Mathf.Sin(curSpin));
                break;
            }
			yield return new WaitForFixedUpdate ();
		}

		spinningOut = false;
		spinForward = Vector3.forward;
		spinUp = Vector3.up;
		boostPadUsed = false;
	}

	/// <summary>
	/// Ignored while already respawning; otherwise clears drift, boost and burn and costs 3 dough.
	/// </summary>
	public void Respawn (TrackPoint point) {
		if (!respawning) {
			CancelDrift();
            CancelBoost();
            boostForce = 0;
            burnTimer = 0;
            doughBits -= 3;
			StartCoroutine(RespawnRoutine(point));
		}
	}


	/// <summary>
	/// Freezes the kart, skips up to 10 points marked noRespawn, and for the player waits on the
	/// loader's freeze flag before placing it.
	/// </summary>
	IEnumerator RespawnRoutine (TrackPoint point) {
		if (!isAi) {
			Loader.RespawnKart();
		}

		respawning = true;
		rb.isKinematic = true;

		int validChecks = 0;
		TrackPoint validPoint = point;
		while (validPoint.noRespawn && validChecks < 10) {
			validPoint = validPoint.nextPoint;
			validChecks++;
		}

		if (!isAi) {
			while (Loader.respawnFreeze) {
				yield return null;
			}
		}

		// The root resets to identity and the rotator takes the point's heading, one unit above
		// it.
		transform.position = validPoint.transform.position + Vector3.up;
		transform.rotation = Quaternion.identity;
		rotator.rotation = validPoint.transform.rotation;
		rotator.localPosition = Vector3.zero;

		yield return new WaitForSeconds (isAi ? 0.1f : 0.5f);
		rb.isKinematic = false;
		respawning = false;
		boostPadUsed = false;
	}

	/// <summary>
	/// Handles cookie and dough pickups and finish-line crossings.
	/// </summary>
	void OnTriggerEnter (Collider trig) {
		if ( trig.CompareTag ("Fortune Cookie") ) {
            trig.GetComponent<FortuneCookie>().GiveItem(this);
			aud.ItemSnd.PlayOneShot(2);
		} else if ( trig.CompareTag ("Dough") ) {
			trig.GetComponent<Dough>().GetDough(visualMesh);
			doughBits += 1;
			aud.ItemSnd.PlayOneShot(doughBits >= 10 ? 1 : 0);
		} else if ( trig.CompareTag ("Finish Line") && finishLineTouchTime == 0 && wp.lapProgress > 0.8f && !finishedRace) {
			finishLineTouchTime = 1;
			lap++;

			finishedLap = true;

			// On the last lap the player's input hands over to the AI; place 0 wins, places 1 to 4
			// are content, and the rest lose.
			if ( lap >= GlobalControl.maxLapsStatic) {
				if ( !isAi ) {
					GetComponent<KartInputPlayer>().enabled = false;
					GetComponent<KartInputAI>().enabled = true;
				}
				finishedRace = true;
				finishPos = GlobalControl.FinishKart(this);
				if (myChar) {
					if ( finishPos == 0 ) {
						myChar.winning = true;
					} else if ( finishPos < 5 ) {
						myChar.content = true;
					} else {
						myChar.losing = true;
					}
				}
			} else if ( lap == GlobalControl.maxLapsStatic - 1 && !isAi ) {
				finalLapEvent.Invoke ();
			}
			
		}
	}

	/// <summary>
	/// A pad boosts once per entry while grounded, with a one-second cooldown.
	/// </summary>
	void OnTriggerStay (Collider trig) {
		if (grounded && trig.CompareTag ("Boost Pad") && !spinningOut && !boostPadUsed && boostPadTimer == 0) {
			boostPadUsed = true;
			boostPadTimer = 1;

			AddBoost (2, 5);
		}
	}

	void OnTriggerExit (Collider trig) {
		if (trig.CompareTag ("Boost Pad")) {
			boostPadUsed = false;
		}
	}

	/// <summary>
	/// Wall contact cancels drift and boost and sets a bounce turn from impact speed, the heading's
	/// angle to the wall and the contact side, right-side contacts turning negative.
	/// </summary>
	void OnCollisionStay (Collision col) {
		if (col.contacts[0].otherCollider.gameObject.layer == LayerMask.NameToLayer("Walls")) {
			CancelDrift ();
			CancelBoost ();

			Vector3 localPoint = rotator.InverseTransformPoint(col.contacts[0].point);
			Vector3 velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
			bounceTurnSpeed = F.MaxAbs (bounceTurnSpeed, col.relativeVelocity.magnitude * Vector3.Dot (-forwardDir, col.contacts[0].normal) * (localPoint.x > 0 ? -1 : 1) * 0.5f);

			// On the ground, sliding along a wall damps horizontal velocity tenfold.
			if ( grounded && !spinningOut ) {
				rb.AddForce (velocity * -10, ForceMode.Acceleration);
			}
		}
	}

	/// <summary>
	/// A burning kart spins out any kart it hits for two turns of type 1 or 2.
	/// </summary>
	void OnCollisionEnter (Collision col) {
		Collider othCol = col.contacts[0].otherCollider;
		int othLayer = othCol.gameObject.layer;
		if ( burnTimer > 0 && othLayer == LayerMask.NameToLayer("Kart Box Collider")) {
			othCol.transform.root.GetComponent<Kart>().SpinOut(Random.value < 0.5f ? 1 : 2, 2);
			HitSuccess ();
		}

		// Impact sound and sparks need relative speed above about 3.16, from squared speed over
		// 10, with a half-second cooldown; volume is full at 20.
		if (wallHitTime == 0) {
			if (col.relativeVelocity.sqrMagnitude > 10f) {
				if (othLayer == LayerMask.NameToLayer ("Walls") || othLayer == LayerMask.NameToLayer ("Kart Box Collider")) {
					justHitWall = true;
					wallHitTime = 0.5f;
					aud.PlayCollisionSnd(Mathf.Clamp01 (col.relativeVelocity.magnitude * 0.05f));
					effects.PlaySparks (col.contacts[0].point, col.contacts[0].normal);
				}
			}
		}
	}

	/// <summary>
	/// A start charge of 0.5 or more gives boost charge times power times 2 and a push of 10; a
	/// player holding throttle with less is flagged as failing.
	/// </summary>
	public void StartRace () {
		if (boostTime >= 0.5f) {
			AddBoost (boostTime * boostPower * 2, 10);
		} else if (accelInput > 0f && boostTime < 0.5f && !isAi) {
			setJustFailedBoost = true;
		}
		waitingToStart = false;
		boostTime = 0;
	}

	/// <summary>
	/// Throttle is not blocked while waiting so the start boost can charge.
	/// </summary>
	public void SetAccel (float accel) {
		accelInput = Mathf.Clamp01 (accel);
	}

	public void SetBrake (float brake) {
		brakeInput = waitingToStart ? 0 : Mathf.Clamp01 (brake);
	}

	public void SetSteer (float steer) {
		steerInput = waitingToStart ? 0 : Mathf.Clamp (steer, -1, 1);
	}

	public void SetVerticalInput (float vert) {
		verticalInput = waitingToStart ? 0 : Mathf.Clamp(vert, -1, 1);
	}

	/// <summary>
	/// driftButtonDown is true only on the call where the button changes from up to down.
	/// </summary>
	public void SetDrift (bool drift) {
		driftButtonDown = !driftButton && drift && !waitingToStart;
		driftButton = drift && !waitingToStart;
	}

	public void PressBoost () {
		if (!waitingToStart)
			boostButtonDown = true;
	}

    public void PressItem () {
		if (!waitingToStart)
			itemButtonDown = true;
	}

	/// <summary>
	/// Draws the corner cast rectangle, its rays and the seat; outside play mode it fetches the
	/// hierarchy first so later draws work.
	/// </summary>
	void OnDrawGizmosSelected () {
		if (rotator) {
			Gizmos.DrawLine (rotator.TransformPoint (cornerCast0), rotator.TransformPoint (cornerCast1.x, cornerCast0.y, cornerCast0.z));
			Gizmos.DrawLine (rotator.TransformPoint (cornerCast1), rotator.TransformPoint (cornerCast1.x, cornerCast0.y, cornerCast0.z));
			Gizmos.DrawLine (rotator.TransformPoint (cornerCast0), rotator.TransformPoint (cornerCast0.x, cornerCast1.y, cornerCast1.z));
			Gizmos.DrawLine (rotator.TransformPoint (cornerCast1), rotator.TransformPoint (cornerCast0.x, cornerCast1.y, cornerCast1.z));

			Gizmos.DrawRay (rotator.TransformPoint (cornerCast0), -rotator.up * cornerCastDistance);
			Gizmos.DrawRay (rotator.TransformPoint (cornerCast1.x, cornerCast0.y, cornerCast0.z), -rotator.up * cornerCastDistance);
			Gizmos.DrawRay (rotator.TransformPoint (cornerCast1), -rotator.up * cornerCastDistance);
			Gizmos.DrawRay (rotator.TransformPoint (cornerCast0.x, cornerCast1.y, cornerCast1.z), -rotator.up * cornerCastDistance);

			Gizmos.DrawRay (visualMesh.TransformPoint(seatPos), visualMesh.up * 0.1f);
		} else {
			rotator = transform.GetChild(0);
			visualMesh = rotator.GetChild(0);
		}
	}
}
