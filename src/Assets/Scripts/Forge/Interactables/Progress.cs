/*
 * Owns two screen-space widgets for an object, a progress slider and a button-hint image, both
 * created under the shared UI panel in Start. Update re-projects both each frame and shows the
 * slider only while its value is non-zero, so SetSliderValue alone controls its visibility. The
 * hint is toggled explicitly with ShowButton and UnShowButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class Progress : MonoBehaviour
{
    public Transform progressSlider;
    private Transform target;
    private Slider slider;
    [SerializeField] private Transform hintPrefab;
    [SerializeField] private Image imagePrefab;
    private Transform hintPanel;
    private Image hintImg;
    public Sprite[] buttons;

    public float posX = -0.5f;
    public float posY = -1.4f;
    
    public Vector3 scaleForHint = new Vector3(3, 3, 0);
    public Vector3 positionsForHint = new Vector3(0, 0, 0);

    private void Start()
    {
        target = Instantiate(progressSlider, InGameManager.Instance.panelUi.transform);
        slider = target.GetComponent<Slider>();
        target.transform.gameObject.SetActive(false);


        hintPanel = Instantiate(hintPrefab, InGameManager.Instance.panelUi.transform);
        hintImg = Instantiate(imagePrefab, hintPanel);
        // The hint image is enlarged inside its panel by scaleForHint, three times by default.
        hintImg.rectTransform.localScale = scaleForHint;
        hintImg.sprite = null;
        hintPanel.gameObject.SetActive(false);
    }

    private void Update()
    {
        target.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * posY + Vector3.right * posX);
        // The hint uses a full world-space offset vector, while the slider uses separate posX and
        // posY offsets.
        hintPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + positionsForHint);

        if (slider.value == 0)
        {
            target.transform.gameObject.SetActive(false);
        }
        else target.transform.gameObject.SetActive(true);
        
    }

    public void SetSliderValue(float value)
    {
        slider.value = value;
    }

    public void DeleteSlider()
    {
        if (slider != null)
        {
            Destroy(slider.gameObject);
        }
    }

    public void DeleteHints()
    {
        // Unity's destroyed objects compare equal to null, so calling this again after the panel
        // is gone does nothing.
        if(hintPanel != null) Destroy(hintPanel.gameObject);
    }
    public void ShowButton(int index)
    {
        // index must fall inside the buttons array, or the lookup throws.
        hintImg.sprite = buttons[index];
        hintPanel.gameObject.SetActive(true);
    }

    public void UnShowButton()
    {
        hintPanel.gameObject.SetActive(false);
    }
}
