/*
 * Drives a flame mesh and light from the root Kart's burn timer: they fade in while the timer is
 * positive and fade out otherwise.
 */
using UnityEngine;

public class BurnerFire : MonoBehaviour
{
    MeshRenderer rend;
    Material mat;
    Kart theKart;

    float offset;
    Light burnLight;
    float intensity;
    public Color burnColor;
    public Color chargedColor;

    void Awake() {
        rend = GetComponent<MeshRenderer>();
        // Copies the shared material so the color and deform changes below affect only this
        // renderer.
        mat = new Material(rend.sharedMaterial);
        rend.sharedMaterial = mat;
        theKart = transform.root.GetComponent<Kart>();
        burnLight = GetComponent<Light>();
    }

    void Update() {
        // Intensity rises 10 per second and falls 1 per second, clamped to 0..1, so the flame is
        // full in 0.1 s and fades out about 1 s after the timer ends.
        intensity = Mathf.Clamp01((theKart.burnTimer > 0) ? intensity + Time.deltaTime * 10f : intensity - Time.deltaTime);

        rend.enabled = intensity > 0;
        burnLight.enabled = rend.enabled && !theKart.isAi && SettingsManager.exLights;
        if (rend.enabled) {
            burnLight.color = theKart.charged ? chargedColor : burnColor;
            mat.SetColor("_TintColor", burnLight.color);
            burnLight.intensity = intensity * 8f;
            offset = (offset + Time.deltaTime * 2f) % 2f;
            mat.SetVector("_DeformOffset", new Vector4(-offset, offset * -0.5f, 0, 1));
            mat.SetFloat("_Brightness", intensity * 4f);
        }
    }
}
