using UnityEngine;

public class KartCamera : CameraMover
{
    public float dist = 6;
    public float height = 2;

    private void FixedUpdate()
    {
        Transform target = GlobalControl.playerKart.rotator;

        // Angle 180 sits dist behind the rotator and looking back puts it at 0, in front. Camera
        // input turns it up to 90 degrees either way, and raises it up to twice the height or
        // lowers it to the kart's.
        float angle = (InputMaster.lookBackButton ? 0 : 180) - InputMaster.camRotInput.x * 90;

        targetPos = target.TransformPoint(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * dist, height * (1 + InputMaster.camRotInput.y), Mathf.Cos(angle * Mathf.Deg2Rad) * dist));
        targetRot = Quaternion.LookRotation((target.position - targetPos).normalized, Vector3.up);
    }
}
