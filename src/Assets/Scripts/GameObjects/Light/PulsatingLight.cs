/*
 * Ramps a Light's intensity back and forth between minIntensity and maxIntensity, clamping at each
 * bound and reversing direction.
 */
using UnityEngine;

public class PulsatingLight : MonoBehaviour
{
    [SerializeField]
    private float incrementSpeed = 25f;

    private Light light;

    private float direction = 1;

    public float minIntensity = 4;
    public float maxIntensity = 16;

    private void Awake()
    {
        light = GetComponent<Light>();
        light.intensity = minIntensity;
    }

    // Update is called once per frame
    private void Update()
    {
        // With the defaults the step is 25/100 × (16 − 4) = 3 per second, so one sweep takes 4
        // seconds.
        light.intensity += Time.deltaTime * (incrementSpeed / 100) * (maxIntensity - minIntensity) * direction;
        if (light.intensity > maxIntensity || light.intensity < minIntensity)
        {
            if (light.intensity > maxIntensity) light.intensity = maxIntensity;
            if (light.intensity < minIntensity) light.intensity = minIntensity;
            direction *= -1;
        }
    }
}
