/*
 * Grows the object from scale 0.1 toward maxScale, closing 1/speed of the gap each physics step
 * (2% at speed 50), and schedules its destruction three seconds ahead.
 */
using UnityEngine;

public class ShockwaveExpansion : MonoBehaviour
{
    public float maxScale = 200;
    public float speed = 50;

    // Start is called before the first frame update
    void Start()
    {
        transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
    }

    void FixedUpdate()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * maxScale, 1 / speed);

        Destroy(gameObject, 3);
    }



}
