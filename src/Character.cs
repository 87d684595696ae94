/*
 * Drives a driver model from its kart's state. Each frame it sets animator parameters and
 * triggers. In LateUpdate it adds speed-scaled bone wiggle, eyes that track a steer-driven look
 * target with small random saccades, eyelid blinks via a texture offset, and placement of the
 * kart's miTr icon by race position. Held items are parented to the hand at Start, and most of
 * this is skipped when no kart is set.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour
{
    public SkinnedMeshRenderer rend;
    public Vector3 buttPos;
    public Vector3 forwardDir = Vector3.forward;
    Animator anim;
    [System.NonSerialized]
    public Kart myKart;
    [System.NonSerialized]
    public MenuKart myMenuKart;
    public bool winning;
    public bool content;
    public bool losing;
    public bool blinks = true;

    public WiggleBone[] wiggleBones;
    float wiggleCycle;
    float wiggleFactor;

    public Transform lookObj;
    Vector3 initialLookPos;
    public bool flipXLook;
    public MovingEye[] eyes;
    [Range(0, 1)]
    public float eyeForceClose;
    float targetEyeClose;
    float eyeClose;
    public Material eyeLidMat;
    Vector2 saccadeOffset = Vector2.zero;
    Vector2 targetSaccade = Vector2.zero;
    float blinkTime;
    float saccadeTime;

    public Transform hand;

    float iconYUpdateTime;
    float iconY;

    private void Awake()
    {
        anim = GetComponent<Animator>();

        // Random phases keep characters and bones from wiggling in step.
        wiggleCycle = Random.Range(0f, Mathf.PI * 2);

        if (wiggleBones.Length > 0)
        {
            foreach (WiggleBone wiggle in wiggleBones)
            {
                wiggle.wiggleOffset = Random.Range(0f, Mathf.PI * 2);
            }
        }

        if (lookObj)
        {
            initialLookPos = lookObj.localPosition;
        }

        blinkTime = Random.Range(0.3f, 5f);
        saccadeTime = Random.Range(0.1f, 1.0f);
    }

    private void Start()
    {
        if (myKart)
        {
            // Each held item is parented to the hand with a zeroed local pose so it follows the
            // animated hand.
            foreach (HeldItem h in myKart.heldItems)
            {
                Transform tr = h.transform;
                tr.parent = hand;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
            }
        }
    }

    private void Update()
    {
        SetAnimations();
    }

    void LateUpdate()
    {
        // Only a non-AI kart wiggles. The phase advances at velMag times 3 radians per second,
        // capped at 70, and the amplitude peaks at velMag 10; at velMag 5 that gives 15 and 0.5.
        if (wiggleBones.Length > 0 && myKart && !myKart.isAi)
        {
            wiggleCycle = (wiggleCycle + Time.deltaTime * Mathf.Clamp(myKart.velMag * 3, 0, 70)) % (Mathf.PI * 2);
            wiggleFactor = Mathf.Clamp01(myKart.velMag * 0.1f);

            foreach (WiggleBone wiggle in wiggleBones)
            {
                wiggle.bone.Rotate(
                        Mathf.Sin(wiggleCycle + wiggle.wiggleOffset) * wiggle.wiggleFactor * wiggleFactor,
                        Mathf.Cos(wiggleCycle + wiggle.wiggleOffset) * wiggle.wiggleFactor * wiggleFactor,
                        Mathf.Sin(wiggleCycle + wiggle.wiggleOffset) * wiggle.wiggleFactor * wiggleFactor,
                        Space.Self
                    );
            }
        }

        if (lookObj && rend.isVisible)
        {
            if (myKart)
            {
                // The look target slides sideways with steering so the eyes glance into turns, and
                // flipXLook mirrors the side.
                lookObj.localPosition = new Vector3(myKart.steerFactor * (flipXLook ? -1 : 1), initialLookPos.y, initialLookPos.z);
            }

            MoveEyes();
        }

        if (blinks)
        {
            // eyeForceClose sets a floor on closure, so a blink can close the eyes further but
            // never open them past it.
            eyeClose = Mathf.Clamp01(Mathf.Max(targetEyeClose, eyeForceClose));

            // An eyeClose of 0 gives offset -1 and 1 gives offset 0, so the lid texture shifts one
            // full unit between open and closed.
            eyeLidMat.SetTextureOffset("_MainTex", Vector2.up * (eyeClose - 1));

            blinkTime -= Time.deltaTime;

            if (blinkTime <= 0)
            {
                Blink();
                blinkTime = Random.Range(0.3f, 5f);
            }
        }

        if (myKart)
        {
            iconYUpdateTime = Mathf.Max(0, iconYUpdateTime - Time.deltaTime);

            if (iconYUpdateTime == 0)
            {
                // Refreshed only every 0.2 seconds. Position 1 gives y -1 and position 2 gives y
                // -2, so the icons of leading karts sit higher.
                iconY = -myKart.racePosition;
                iconYUpdateTime = 0.2f;
            }

            myKart.miTr.rotation = Quaternion.LookRotation(Vector3.down, Vector3.forward);
            myKart.miTr.position = new Vector3(myKart.rotator.position.x, iconY, myKart.rotator.position.z);
        }
    }

    public void SetAnimations()
    {
        if (myKart)
        {
            // Maps steerFactor from -1..1 to the animator's 0..1 range, e.g. -1 gives 0 and 0
            // gives 0.5.
            anim.SetFloat("Steer", 0.5f * (myKart.steerFactor + 1));

            if (myKart.justJumped && !myKart.spinningOut)
            {
                anim.SetTrigger("Jump");
            }

            if (myKart.justGrounded || myKart.justHitWall)
            {
                // justHitWall is cleared here so the landing reaction fires once per wall hit;
                // justGrounded is not cleared here.
                if (!myKart.spinningOut)
                {
                    myKart.justHitWall = false;
                    anim.SetTrigger("Land");
                    Blink();
                }
            }

            anim.SetBool("Reversing", myKart.localVel.z < -0.5f);

            // Fly Start fires only on the frame Flying switches from false to true, because the
            // bool is updated just after this check. Hit, Win, Okay and Lose below use the same
            // rising-edge pattern.
            if (!anim.GetBool("Flying") && myKart.leftGroundJump && !myKart.grounded && myKart.jumped)
            {
                anim.SetTrigger("Fly Start");
            }

            anim.SetBool("Flying", myKart.leftGroundJump && !myKart.grounded && myKart.jumped);

            anim.SetBool("Holding Item", myKart.itemType > -1);

            if (myKart.justUsedItem != 0)
            {
                // A value of 1 selects a forward throw, and any other nonzero value selects a
                // backward throw.
                anim.SetTrigger(myKart.justUsedItem == 1 ? "Item Throw Forward" : "Item Throw Back");
            }

            if (!anim.GetBool("Hit") && myKart.spinningOut)
            {
                anim.SetTrigger("Hit Start");
                Blink();
            }

            anim.SetBool("Hit", (myKart.spinningOut));

            if (myKart.justHitSomeone)
            {
                myKart.justHitSomeone = false;
                anim.SetTrigger("Hit Success");
            }

            if (!anim.GetBool("Win") && winning)
            {
                anim.SetTrigger("Win Start");
            }

            anim.SetBool("Win", winning);

            if (!anim.GetBool("Okay") && content)
            {
                anim.SetTrigger("Okay Start");
            }

            anim.SetBool("Okay", content);
            
            if (!anim.GetBool("Lose") && losing)
            {
                anim.SetTrigger("Lose Start");
            }

            anim.SetBool("Lose", losing);
        }
    }

    void MoveEyes()
    {
        // Every 0.1 to 2 seconds a new random gaze offset within 0.03 is chosen. The offset then
        // eases toward it at 30 times deltaTime per frame.
        saccadeTime -= Time.deltaTime;

        if (saccadeTime <= 0)
        {
            targetSaccade = new Vector2(Random.Range(-0.03f, 0.03f), Random.Range(-0.03f, 0.03f));
            saccadeTime = Random.Range(0.1f, 2.0f);
        }

        saccadeOffset = Vector2.Lerp(saccadeOffset, targetSaccade, 30 * Time.deltaTime);

        Vector3 eyeDir;
        Vector2 offset;

        foreach (MovingEye eye in eyes)
        {
            // Direction from each eye's point to the look target, in this character's local space.
            // Its x and y become the texture offset after flipping, adding the saccade and
            // clamping to the eye's ranges.
            eyeDir = transform.InverseTransformDirection(lookObj.position - eye.localObj.TransformPoint(eye.eyePos)).normalized;

            offset = new Vector2(
                    Mathf.Clamp((eyeDir.x * (eye.flipX ? -1 : 1) + saccadeOffset.x), eye.xRange.x, eye.xRange.y),
                    Mathf.Clamp((eyeDir.y * (eye.flipY ? -1 : 1) + saccadeOffset.y), eye.yRange.x, eye.yRange.y)
                );

            eye.mat.SetTextureOffset("_MainTex", offset);
        }
    }

    void Blink()
    {
        if (rend.isVisible && blinks)
        {
            // Stopping first restarts a blink already in progress instead of running two at once.
            StopCoroutine("BlinkCycle");
            StartCoroutine("BlinkCycle");
        }
    }

    public void GetHappy()
    {
        Blink();
        anim.SetTrigger("Hit Success");
    }

    IEnumerator BlinkCycle()
    {
        // Closure follows sin over 0..pi at 20 radians per second, so a blink lasts about 0.16
        // seconds; it is zeroed after, since the last step can overshoot pi.
        float cycle = 0;
        while (cycle < Mathf.PI)
        {
            cycle += Time.deltaTime * 20;

            targetEyeClose = Mathf.Sin(cycle);

            yield return null;
        }

        targetEyeClose = 0;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawRay(transform.TransformPoint(buttPos), -transform.up * 0.1f);
        Gizmos.DrawRay(hand.position, hand.forward * 0.1f);
        if (eyes.Length > 0)
        {
            foreach (MovingEye e in eyes)
            {
                Gizmos.DrawWireSphere(e.localObj.TransformPoint(e.eyePos), 0.01f);
            }
        }
    }
}

/// <summary>
/// Per-bone wiggle setting: wiggleFactor scales the rotation, and wiggleOffset is a random phase
/// assigned in Awake.
/// </summary>
[System.Serializable]
public class WiggleBone
{
    public Transform bone;
    public float wiggleFactor;
    [System.NonSerialized]
    public float wiggleOffset;
}

/// <summary>
/// Per-eye setup: eyePos is in localObj's space, and xRange and yRange clamp the texture offset
/// applied to mat.
/// </summary>
[System.Serializable]
public class MovingEye
{
    public Transform localObj;
    public Vector3 eyePos;
    public Material mat;
    public Vector2 xRange;
    public Vector2 yRange;
    public bool flipX;
    public bool flipY;
}
