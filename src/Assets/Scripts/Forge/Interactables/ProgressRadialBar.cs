/*
 * Drives a radial loading ring over an object. Start instantiates the prefab under the shared UI
 * panel and uses the Image on its child named Loading as the fill. Callers set progress through
 * SetSliderValue. Update hides the ring while the fill is zero or below, and otherwise moves it
 * over the object and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressRadialBar : MonoBehaviour
{

    public Transform progressRadialBar;
    public Transform target;
    private Image slider;
    private Text countdownText;
    private float maxCooldown;
    private bool onForge = false;

    public float posX = -0.5f;
    public float posY = -1.4f;

    /// <summary>
    /// The two defaults share the same red value and differ only in green, so the ring shifts from
    /// red toward yellow-green as it fills.
    /// </summary>
    public Color startColor = new Color(162.0f / 255, 0, 0);
    public Color finishColor = new Color(162.0f / 255, 1, 0);
    private void Start()
    {
        target = Instantiate(progressRadialBar, InGameManager.Instance.panelUi.transform);
        slider = target.transform.Find("Loading").GetComponent<Image>();
        slider.fillAmount = 0;

        if (GetComponent<ForgeScript>()) onForge = true;
        else onForge = false;
    }

    private void Update()
    {
        if (slider.fillAmount <= 0)
        {
            target.gameObject.SetActive(false);
        }
        else
        {
            target.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * posY + Vector3.right * posX);
            target.gameObject.SetActive(true);
        }
    }

    public void SetMaxCooldown(float value)
    {
        maxCooldown = value;
    }

    public void SetSliderValue(float value)
    {
        slider.fillAmount = value;
        // The same number sets both fill and color. For example, 0.5 gives a half ring with green
        // at 0.5 and red unchanged.
        slider.color = Color.Lerp(startColor, finishColor,value);
    }

    public void SetSliderValue(float value, float percentage)
    {
        slider.fillAmount = percentage;
        slider.color = Color.Lerp(startColor, finishColor, percentage);
    }

    public void DeleteSlider()
    {
        if (target != null && this !=null)
        {
            Destroy(target.gameObject);
        }
    }

    public float GetSliderValue()
    {
        return slider.fillAmount;
    }
}
