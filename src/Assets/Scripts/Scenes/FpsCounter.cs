/*
 * Shows a smoothed frame rate in a text label while GameManager's showFps is on. The label updates
 * on the first frame and then about every half second.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour
{
    private float deltaTime;
    private float fps;
    private float time;
    public Text fpsText;

    private bool first = true;

    void Start()
    {
        SetFps(GameManager.Instance.showFps);
    }

    void Update()
    {
        if (GameManager.Instance.showFps)
        {
            time += Time.deltaTime;
            // Moving average of unscaled frame time, weight 0.1: an average of 0.02 and a new
            // frame of 0.03 give 0.021.
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

            // first forces an immediate reading instead of a blank half second.
            if (time > 0.5f || first)
            {
                fps = 1 / deltaTime;
                time = 0;
                first = false;

                // The format rounds to a whole number, so 59.6 shows as 60 FPS.
                fpsText.text = fps.ToString("#.") + " FPS";
            }
        }
    }

    public void SetFps(bool isActive)
    {
        fpsText.gameObject.SetActive(isActive);
    }
}
