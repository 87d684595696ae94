/*
 * Each fixed step copies the active setup's pose and field of view into the mover targets and
 * moves the confetti; ActivateCam switches setups.
 */
using UnityEngine;

public class PostRaceCam : CameraMover
{
    public int curCam;
    public PostRaceCamSetup[] cams;
    public ParticleSystem confetti;

    private void FixedUpdate()
    {
        targetPos = cams[curCam].transform.position;
        targetRot = cams[curCam].transform.rotation;
        targetFov = cams[curCam].targetFov;

        if (confetti.isPlaying)
        {
            Vector3 vel = cams[curCam].target.root.GetComponent<Rigidbody>().velocity;

            // Confetti sits 10 units up and leads the target by 2.5 times its horizontal velocity.
            confetti.transform.position = cams[curCam].target.position + new Vector3(vel.x, 0, vel.z) * 2.5f + Vector3.up * 10;
        }
    }

    public void ActivateCam(int index)
    {
        cams[curCam].Deactivate();
        curCam = index;
        cams[curCam].Activate();
    }

    public void StartCycle()
    {
        ActivateCam(0);
    }
}
