/*
 * Makes the radial bar of the ProgressRadialBar on this object pulse between minScale and maxScale
 * while its slider value is under 0.5, pulsing faster as the value drops.
 */
using UnityEngine;

public class PulsAtRadialBar : MonoBehaviour
{

    public Vector3 maxScale = new Vector3(2, 2, 2);
    public Vector3 minScale = new Vector3(0.5f, 0.5f, 0.5f);
    private GameObject radialBar;
    public float speedOfPulse = 1;
    private float actualSpeedOfPulse;
    private ProgressRadialBar radialBarScript;
    private Vector3 targetScale; 
    void Start()
    {
        radialBarScript = GetComponent<ProgressRadialBar>();
        radialBar = radialBarScript.target.gameObject;
        targetScale = maxScale;
    }


    void Update()
    {
        // Lerp only approaches its target asymptotically, so the direction flips once the squared
        // distance falls under 0.2 instead of waiting for an exact match.
        if ((radialBar.transform.localScale - targetScale).sqrMagnitude < 0.2f)
        {
            if (targetScale == maxScale)
                targetScale = minScale;
            else
                targetScale = maxScale;
        }

        if (radialBarScript.GetSliderValue() < 0.5f)
        {
            // With speedOfPulse 1, a slider value of 0.2 gives a speed of 0.8.
            actualSpeedOfPulse = (1.0f - radialBarScript.GetSliderValue()) * speedOfPulse;
            radialBar.transform.localScale = Vector3.Lerp(radialBar.transform.localScale, targetScale, actualSpeedOfPulse * Time.deltaTime);
        }
    }
}
