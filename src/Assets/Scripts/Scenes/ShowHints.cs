/*
 * Creates a hint panel holding one image under the in-game UI panel and keeps it over this
 * object's screen position every frame. ShowButton shows it with a chosen button sprite, and
 * UnShowButton hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowHints : MonoBehaviour
{
    [SerializeField] private Transform hintPrefab;
    [SerializeField] private Image imagePrefab;
    private Transform hintPanel;
    private Image hintImg;
    public bool done;
    public Sprite[] buttons;
    // Use this for initialization
    void Start()
    {
        hintPanel = Instantiate(hintPrefab, InGameManager.Instance.panelUi.transform);
        hintImg = Instantiate(imagePrefab, hintPanel);
        // Triples the image size, with z scale 0.
        hintImg.rectTransform.localScale = new Vector3(3f, 3f, 0);
        hintImg.sprite = null;
        hintPanel.gameObject.SetActive(false);
        // Set only after the panel and image exist.
        done = true;
    }



    // Update is called once per frame
    void Update()
    {
        // Tracks position even while the panel is hidden, so it appears in place when shown.
        hintPanel.transform.position = Camera.main.WorldToScreenPoint(this.transform.position);
    }

    public void ShowButton(int index) //ex:ShowButton(0) shows a-button
    {
        // index must be inside buttons.
        hintImg.sprite = buttons[index];
        hintPanel.gameObject.SetActive(true);
    }

    public void UnShowButton()
    {
        hintPanel.gameObject.SetActive(false);
    }
}
