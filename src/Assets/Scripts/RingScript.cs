using UnityEngine;

public class RingScript : MonoBehaviour
{
    public Transform ring1;
    public Transform ring2;
    private float sign1;
    private float sign2;

    void Start()
    {
        // Both rings begin shrinking: at scale 1, ring1's step is -0.043 + 0.02 = -0.023 per
        // frame.
        sign1 = sign2 = 1;
    }
    void Update()
    {
        // Leaving 0.5–2 flips the direction; steps near 2 shrink to about 0.003, so growth slows
        // at the top.
        if (ring1.transform.localScale.y < 0.5f || ring1.transform.localScale.y > 2f)
            sign1 = -sign1;
        ring1.transform.localScale += sign1 * new Vector3(-0.043f + 0.02f * ring1.transform.localScale.y, -0.043f + 0.02f * ring1.transform.localScale.y, 0);

        // Same bounce over 0.25–1, with halved steps.
        if (ring2.transform.localScale.y < 0.25f || ring2.transform.localScale.y > 1f)
            sign2 = -sign2;
        ring2.transform.localScale += sign2 * new Vector3((-0.043f + 0.04f * ring2.transform.localScale.y) / 2, (-0.043f + 0.04f * ring2.transform.localScale.y) / 2, 0);
    }

}
