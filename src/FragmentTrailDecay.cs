/*
 * Eases a Visual Effect's Multiplier property from 1 toward zero each fixed step and schedules the
 * object's destruction after 15 seconds.
 */
using UnityEngine;
using UnityEngine.Experimental.VFX;

public class FragmentTrailDecay : MonoBehaviour
{
    VisualEffect vfx;

    public float multiplier;
    public float lerpDampen = 0.0001f;

    // Start is called before the first frame update
    void Start()
    {
        vfx = GetComponent<VisualEffect>();
        multiplier = 1;
        vfx.SetFloat("Multiplier", multiplier);
    }

    void FixedUpdate()
    {
        // At the default lerpDampen the value drops by only 0.01% per step.
        multiplier = Mathf.Lerp(multiplier, 0f, lerpDampen);
        vfx.SetFloat("Multiplier", multiplier);
        Destroy(gameObject, 15f);
    }
}
