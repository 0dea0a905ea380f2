/*
 * Starts a light at maxIntensity and moves it 2% toward zero each fixed step, so 5000 becomes 4900
 * after one step.
 */
using UnityEngine;

public class ExplosionLight : MonoBehaviour
{
    public float maxIntensity = 5000;
    public float dampen = 0.02f;
    public Light explosionlight;

    // Start is called before the first frame update
    void Start()
    {
        explosionlight = gameObject.GetComponent<Light>();
        explosionlight.intensity = maxIntensity;
    }

    void FixedUpdate()
    {
        explosionlight.intensity = Mathf.Lerp(explosionlight.intensity, 0f, dampen);
    }
}
