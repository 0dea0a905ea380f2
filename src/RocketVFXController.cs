/*
 * Drives the rocket's exhaust and trail Visual Effect Graph particles and its spot light from
 * RocketController.onKillSuccess. While it is false, both effects spawn at full rate and the light
 * ramps up; once it is set, spawning stops and the light fades. Needs children named ExhaustVFX
 * and RocketTrails, with a Spot Light under the trail.
 */
using UnityEngine;
using UnityEngine.Experimental.VFX;

public class RocketVFXController : MonoBehaviour
{
    public RocketController rocketController;
    public GameObject flume;
    public GameObject trail;
    public Light flameLight;

    [SerializeField]
    private VisualEffect flumeVFX;
    [SerializeField]
    private VisualEffect trailVFX;

    public float lightIntensity;

    // Start is called before the first frame update
    void Start()
    {
        rocketController = GetComponent<RocketController>();
        flume = transform.Find("ExhaustVFX").gameObject;
        trail = transform.Find("RocketTrails").gameObject;

        flumeVFX = flume.GetComponent<VisualEffect>();
        trailVFX = trail.GetComponent<VisualEffect>();

        flameLight = trail.transform.Find("Spot Light").gameObject.GetComponent<Light>();
        lightIntensity = 0;

    }

    void FixedUpdate()
    {
        if (rocketController.onKillSuccess)
        {
            // Fading closes 7.5% of the gap per step, about half in 9 steps.
            lightIntensity = Mathf.Lerp(lightIntensity, 0f, 0.075f);
            flumeVFX.SetFloat("SpawnRateMult", 0f);
            trailVFX.SetFloat("SpawnRateMult", 0f);
        }

        else
        {
            // Ramps slowly, closing 0.2% of the gap per step, so after 100 steps the light is at
            // about 18% of 20000.
            lightIntensity = Mathf.Lerp(lightIntensity, 20000f, 0.002f);
            flumeVFX.SetFloat("SpawnRateMult", 1f);
            trailVFX.SetFloat("SpawnRateMult", 1f);
        }
        //update light intensity

        lightIntensity = Mathf.Clamp(lightIntensity, 0f, 20000f);
        flameLight.intensity = lightIntensity;
    }
}
