using UnityEngine;
using UnityEngine.UI;

public class SliderBackground : MonoBehaviour
{
    SoundManager soundManager;
    Slider slider;
    float oldValue;

    // Start is called before the first frame update
    void Start()
    {
        // Get sound manager component
        soundManager = SoundManager.Instance;
        if (soundManager == null)
        {
            Debug.Log("null component in soundManager");
        }

        // Get slider component
        slider = GetComponent<Slider>();
        if (slider == null)
        {
            Debug.Log("null component in slider");
        }

        // Setup slider
        slider.value = soundManager.volumeBackground;
        // The slider's starting value is remembered so that Update reacts only to user changes.
        oldValue = slider.value;
    }

    // Update is called once per frame
    void Update()
    {
        float newValue = slider.value;
        // detect change in value and update
        if (newValue != oldValue)
        {
            // The new value is forwarded only when it differs, so ChangeBackgroundVolume is not
            // called every frame.
            soundManager.ChangeBackgroundVolume(newValue);
            oldValue = newValue;
        }
    }
}
