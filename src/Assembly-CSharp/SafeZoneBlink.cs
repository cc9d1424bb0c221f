/*
 * Makes the attached renderer's material fade its alpha back and forth between minAlpha and
 * maxAlpha while keeping its starting colour. Start caches the RGB values and shows the minimum
 * alpha, then Update blends one way each frame and reverses direction at each end.
 */
using UnityEngine;

public class SafeZoneBlink : MonoBehaviour
{
    private Renderer renderer;
    private float r;
    private float g;
    private float b;
    [SerializeField] [Range(0.0f, 1.0f)]
    private float maxAlpha = 0.5f;
    [SerializeField] [Range(0.0f, 1.0f)]
    private float minAlpha;
    [SerializeField]
    private float blinkSpeed = 2.0f;
    private float interpolationTime;
    private bool minToMax;
    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<Renderer>();
        // Only RGB is cached; every later colour is rebuilt from these values plus a computed
        // alpha.
        r = renderer.material.color.r;
        g = renderer.material.color.g;
        b = renderer.material.color.b;
        renderer.material.color = new Color(r, g, b, minAlpha);
        interpolationTime = 0.0f;
        minToMax = true;
    }

    private void Update()
    {
        float alpha;
        if(minToMax == true)
        {
            alpha = Mathf.Lerp(minAlpha, maxAlpha, interpolationTime );
        }
        else
        {
            alpha = Mathf.Lerp(maxAlpha, minAlpha, interpolationTime);
        }
        renderer.material.color = new Color(r, g, b, alpha);
        // blinkSpeed scales progress per second, so with 2 one fade covers t from 0 to 1 in about
        // half a second.
        interpolationTime += Time.deltaTime * blinkSpeed;
        if(minToMax == true)
        {
            // Mathf.Lerp clamps t to 0–1, so once interpolationTime passes 1 alpha equals the
            // target exactly and the direction flips with t reset.
            if(Mathf.Approximately(alpha, maxAlpha))
            {
                minToMax = false;
                interpolationTime = 0.0f;
            }
        }
        else
        {
            if(Mathf.Approximately(alpha, minAlpha))
            {
                minToMax = true;
                interpolationTime = 0.0f;
            }
        }
    }
}
