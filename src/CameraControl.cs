/*
 * Places the camera each frame by blending mover poses. Once the race is ready, an intro blend
 * runs from mover 1 to mover 0. After the race ends, an outro blend runs toward mover 2, and the
 * post-race camera cycle starts once.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public Transform cam;
    Camera actualCam;
    public CameraMover[] movers;

    [System.NonSerialized]
    public float startLook = 1;
    float endLook = 0;

    public bool readyToStart;
    public bool raceOver;

    public PostRaceCam endCam;

    private void Awake()
    {
        actualCam = cam.GetComponent<Camera>();
    }

    private void Update()
    {
        if (readyToStart)
        {
            // The rate grows as startLook falls: at 1 it moves 0.05 per second and at 0.5 it moves
            // 0.55, so the intro starts slow and speeds up.
            startLook = Mathf.Max(0, startLook - Time.deltaTime * (1.05f - startLook));
        }

        if (raceOver)
        {
            if (!endCam.enabled)
            {
                endCam.enabled = true;
                endCam.StartCycle();
            }

            // The rate is endLook plus 0.1, so the outro starts at 0.1 per second and accelerates
            // until it is clamped at 1.
            endLook = Mathf.Min(1, endLook + Time.deltaTime * (endLook + 0.1f));
        }

        SetFinalLook();

        actualCam.fieldOfView = SettingsManager.camFov;
    }

    void SetFinalLook()
    {
        if (startLook > 0)
        {
            LerpCam(0, 1, startLook);
        }
        else if (endLook > 0)
        {
            if (endLook >= 1)
            {
                UseCam(2);
            }
            else
            {
                LerpCam(0, 2, endLook);
            }
        }
        else
        {
            UseCam(0);
        }
    }

    void UseCam(int to)
    {
        cam.position = movers[to].targetPos;
        cam.rotation = movers[to].targetRot;
    }

    void LerpCam(int from, int to, float t)
    {
        cam.position = Vector3.Lerp(movers[from].targetPos, movers[to].targetPos, t);
        cam.rotation = Quaternion.Lerp(movers[from].targetRot, movers[to].targetRot, t);
    }

    public void PlayConfetti()
    {
        endCam.confetti.Play();
    }
}
