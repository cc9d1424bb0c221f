/*
 * Keeps a screen-space panel floating above the cannon that shows the icon of the item returned by
 * CannonScript.GetItem, or an empty-slot sprite when nothing is loaded. Start creates that panel
 * and a separate hint panel under the in-game UI canvas. Update re-projects both panels each frame
 * and decides whether the item panel is visible. While the Nightfall event is active, a loaded
 * cannon's panel follows the flag set through SetPanel. ShowButton and UnShowButton switch the
 * hint panel on and off, using a sprite from buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class CannonUI : MonoBehaviour
{
    [SerializeField] private Transform panelPrefab;
    [SerializeField] private Image imagePrefab;
    [SerializeField] private float panelX;
    [SerializeField] private float panelY = 2;
    [SerializeField] private Sprite emptySlotSprite;

    [SerializeField] private bool alwaysWantPanel;

    private Transform targetPanel;
    private CannonScript cannonScript;

    private Item onTable;

    //Hint shower
    [SerializeField] private Transform hintPrefab;
    private Image img;
    private Transform hintPanel;
    private Image hintImg;
    public Sprite[] buttons;
    private bool nightShowing = false;
    private void Start()
    {
        targetPanel = Instantiate(panelPrefab, InGameManager.Instance.panelUi.transform);
        targetPanel.gameObject.tag = "CannonPanel";
        cannonScript = GetComponent<CannonScript>();

        img = Instantiate(imagePrefab, targetPanel);
        img.sprite = emptySlotSprite;
        // The panel starts hidden unless alwaysWantPanel is set; Update re-applies visibility
        // every frame after this.
        if (!alwaysWantPanel) targetPanel.gameObject.SetActive(false);

        hintPanel = Instantiate(hintPrefab, InGameManager.Instance.panelUi.transform);
        hintImg = Instantiate(imagePrefab, hintPanel);
        hintImg.rectTransform.localScale = new Vector3(3, 3, 0);
        hintImg.sprite = null;
        hintPanel.gameObject.SetActive(false);
    }

    private void Update()
    {
        // The offset is added in world units before projecting, so with panelY 2 the panel sits
        // two units above the cannon's pivot however the camera moves.
        targetPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * panelY + Vector3.right * panelX);
        hintPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position);

        onTable = cannonScript.GetItem();
        if(onTable == null)
        {
            img.sprite = emptySlotSprite;
            if (!alwaysWantPanel) targetPanel.gameObject.SetActive(false);
            else if (!RandomEventManager.instance.GetComponentInChildren<Nightfall>().eventActive) targetPanel.gameObject.SetActive(true);
        }
        else
        {
            img.sprite = onTable.icon;
            if (RandomEventManager.instance.GetComponentInChildren<Nightfall>().eventActive)
            {
                // This is the only place nightShowing is read.
                targetPanel.gameObject.SetActive(nightShowing);
            }
            else
            {
                targetPanel.gameObject.SetActive(true);
            }
            
            
        }
        
    }

    public void SetPanel(bool value)
    {
        nightShowing = value;
    }

    public void ShowButton(int index)
    {
        // The index must lie within buttons, or the array access throws.
        hintImg.sprite = buttons[index];
        hintPanel.gameObject.SetActive(true);
    }

    public void UnShowButton()
    {
        hintPanel.gameObject.SetActive(false);
    }
}
