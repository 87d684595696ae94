/*
 * AI driver. Each Update first checks whether the kart is stuck, reverses or respawns it when
 * needed, then SetInput steers toward the waypoint checker's smoothPoint. SetInput also decides
 * braking, drifting, boost timing and item use. Last, base.Update sends the targets to the Kart.
 */
using UnityEngine;

public class KartInputAI : KartInput {
	WaypointChecker wp;
	[Range(0f, 1f)] public float difficulty = 0.5f;

	/// <summary>
	/// -1 means no boost threshold has been picked for the current drift.
	/// </summary>
	float boostTry = -1;
	float driftCommitTime;

	float stuckTime;
	float reverseTryTime;
	int reverseAttempts;
	public int maxReverseAttempts = 3;
	/// <summary>
	/// Starts at 5, as if the kart had long been moving, so attempts reset cleanly.
	/// </summary>
	float okTime = 5;

	float timeUntilItemUse;
	float waitForAimTime;

	float startAccelOffset;
	
	public override void Start () {
		base.Start();
		wp = GetComponent<WaypointChecker>();
		// Each AI gets its own sway rate and phase, so AI karts do not weave in step.
		wp.sideBiasRate = Random.Range(0.02f, 0.2f);
		wp.sideBiasOffset = Random.Range(0f, Mathf.PI * 2);

		timeUntilItemUse = Random.Range(0.5f, 5f);
		waitForAimTime = Random.Range(0.5f, 5f);

		// A random delay of 0 to 1 s before the AI starts accelerating at the start line.
		startAccelOffset = Random.value;
	}
	
	public override void Update () {
		if(!theKart.respawning) {
			// A squared speed under 10 means a speed below about 3.16; time spent waiting at the
			// start does not count.
			stuckTime = theKart.rb.velocity.sqrMagnitude < 10 && !theKart.waitingToStart ? stuckTime + Time.deltaTime : 0;
			okTime = stuckTime > 0 ? 0 : Mathf.Min(5f, okTime + Time.deltaTime);

			// After 3 s stuck the kart reverses for 1 s. Each new reverse counts one attempt, and
			// stuckTime resets when the reverse ends.
			if(stuckTime > 3 || reverseTryTime > 0) {
				if(reverseTryTime == 0) reverseAttempts++;
				reverseTryTime += Time.deltaTime;
				if(reverseTryTime > 1) {
					reverseTryTime = 0;
					stuckTime = 0;
				}
			}

			// Three seconds of steady movement clears the attempt count.
			if(okTime > 3) {
				reverseAttempts = 0;
			}
			
			// With the default of 3, the fourth attempt respawns the kart at its target track
			// point.
			if(reverseAttempts > maxReverseAttempts) {
				theKart.Respawn(wp.targetTrackPoint);
				stuckTime = 0;
				reverseAttempts = 0;
				okTime = 5;
			}
		}

		if(theKart.waitingToStart) {
			startAccelOffset -= Time.deltaTime;
		}
		
		SetInput();
		base.Update();
	}

	void SetInput() {
		// The floor of -0.2 lets the check against -0.1 below become true once a commit has run
		// out.
		driftCommitTime = Mathf.Max(-0.2f, driftCommitTime - Time.deltaTime);

		if(wp.targetTrackPoint) {
			// Sway is ±0.3 at difficulty 0 and none at difficulty 1.
			wp.sideBias = Mathf.Sin(Time.time * wp.sideBiasRate + wp.sideBiasOffset) * 0.3f * (1-difficulty);

			float turnAmount;
			// Gives 0.8 when the kart is inside half the point's width now but would be outside it
			// half a second ahead at its current velocity.
			if(!drifting && Mathf.Abs(wp.targetTransform.InverseTransformPoint(theKart.rotator.position + theKart.rb.velocity * 0.5f).x) > wp.targetTrackPoint.width * 0.5f && Mathf.Abs(wp.targetTransform.InverseTransformPoint(theKart.rotator.position).x) <= wp.targetTrackPoint.width * 0.5f) turnAmount = 0.8f;
			else turnAmount = 0f;

			// The current sway shrinks the slowdown.
			float slowDown = Mathf.Clamp01(turnAmount - Mathf.Abs(wp.sideBias));
			// When the target is ahead, steering is five times its sideways dot product; when it
			// is behind, steering is full lock toward its side.
			targetSteer = Vector3.Dot(theKart.forwardDir, Vector3.ProjectOnPlane(wp.smoothPoint - theKart.rotator.position, theKart.rotator.up).normalized) > 0f ? Vector3.Dot(theKart.rotator.right, Vector3.ProjectOnPlane(wp.smoothPoint - (theKart.rotator.position + theKart.rb.velocity), theKart.rotator.up).normalized) * 5 : Mathf.Sign(Vector3.Dot(theKart.rotator.right, Vector3.ProjectOnPlane(wp.smoothPoint - (theKart.rotator.position + theKart.rb.velocity), theKart.rotator.up).normalized));

			if(!theKart.waitingToStart) {
				if(reverseTryTime == 0) {
					targetAccel = (1 - slowDown * 0.1f);
					targetBrake = slowDown;
				}
				else {
					targetAccel = 0;
					targetBrake = 1;
					// Steering is flipped while reversing so the kart backs away from the
					// obstacle.
					targetSteer *= -1;
				}
			}
			else {
				targetAccel = theKart.failedStartBoost || startAccelOffset > 0 ? 0 : 1;
			}

			if(!theKart.grounded && !theKart.airGrounded) targetSteer = 0;

			// The AI drifts while a commit time remains, or when the corner angle is over 0.2, the
			// next point turns the same way, and steering already points into the turn.
			drifting = !theKart.finishedRace && !wp.targetTrackPoint.noDrift && (driftCommitTime > 0 || (Mathf.Abs(wp.targetTrackPoint.angle) > 0.2f && Mathf.Sign(wp.targetTrackPoint.angle) == Mathf.Sign(wp.targetTrackPoint.nextPoint.angle) && Mathf.Sign(targetSteer) == Mathf.Sign(wp.targetTrackPoint.angle)));
			if(drifting && boostTry < 0) {
				// The kart presses boost when boostTime reaches a random threshold between
				// difficulty × 0.5 and 0.99.
				boostTry = Random.Range(difficulty * 0.5f, 0.99f);
			}
			else if(!drifting) boostTry = -1;

			if(drifting && theKart.drifting && theKart.driftDir != 0) {
				if(driftCommitTime < -0.1f) {
					// Commits to the drift for 2 s on points marked drifted and 1 s on other
					// points.
					driftCommitTime = wp.targetTrackPoint.drifted ? 2 : 1;
				}
				if(theKart.boostTime >= boostTry) PressBoost();
			}

			if(wp.jumpAttempt && !theKart.finishedRace) {
				drifting = true;
				wp.jumpAttempt = false;
			}

			if(wp.targetTrackPoint.requiresBoost && wp.hasBoostItem) PressItem();
		}

		if(theKart.itemType > -1 && !theKart.finishedRace) {
			timeUntilItemUse = Mathf.Max(0, timeUntilItemUse - Time.deltaTime);
			if(timeUntilItemUse == 0) {
				waitForAimTime = Mathf.Max(0, waitForAimTime - Time.deltaTime);

				bool useMax = false;

				float minDist = Mathf.Infinity;
				Kart minDistKart = null;
				float tempDist;
				for(int i = 0; i < GlobalControl.allKarts.Length; ++i) {
					if(GlobalControl.allKarts[i] != theKart) {
						tempDist = (theKart.rotator.position - GlobalControl.allKarts[i].rotator.position).sqrMagnitude;
						if(tempDist < minDist) {
							minDist = tempDist;
							minDistKart = GlobalControl.allKarts[i];
						}
					}
				}
				// The aim is random up or down unless the nearest kart lies within a cone ahead or
				// behind: at difficulty 0.5, |dot| must exceed 0.7.
				targetVertical = Mathf.Sign(Random.value - 0.5f);
				if(minDistKart != null) {
					float dot = Vector3.Dot(theKart.forwardDir, (minDistKart.rotator.position + minDistKart.rb.velocity * Time.deltaTime - theKart.rotator.position).normalized);
					if(Mathf.Abs(dot) > 0.5f + 0.4f*difficulty) {
						useMax = true;
						targetVertical = Mathf.Sign(dot);
					}
				}


				bool dontWait = false;
				if(theKart.heldItems[theKart.itemType].notThrown) dontWait = true;
				// Fires when the aim wait runs out, a target is lined up, or the held item is
				// notThrown.
				if(waitForAimTime == 0 || useMax || dontWait) {
					timeUntilItemUse = Random.Range(0.5f, 5f);
					waitForAimTime = Random.Range(0.5f, 5f);
					PressItem();
				}
			}
		}
	}
}
