/*
 * Shows a screen-space panel above a table with the icon of the item on it. Start creates the
 * panel under the scene object named Canvas, with one image. Update moves the panel to the table's
 * projected position every frame and swaps between the item icon and the empty sprite. The panel
 * hides when the table is empty, unless alwaysWantPanel is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableUI : MonoBehaviour
{
    [SerializeField] private Transform panelPrefab;
    [SerializeField] private Image imagePrefab;
    [SerializeField] private Sprite emptySlotSprite;
    [SerializeField] private float panelHeight = 2;
    [SerializeField] private bool alwaysWantPanel;
    
    private Transform targetPanel;
    private TableScript tableScript;
    private Item onTable;
    private Image img;

    // Start is called before the first frame update
    void Start()
    {
        // Needs an object named Canvas in the scene when Start runs. The panel is created as its
        // child.
        targetPanel = Instantiate(panelPrefab, GameObject.Find("Canvas").transform);
        tableScript = GetComponent<TableScript>();

        img = Instantiate(imagePrefab, targetPanel);
        img.sprite = emptySlotSprite;

        // Starts hidden so the panel only appears once Update finds an item.
        if (!alwaysWantPanel)
            targetPanel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The point is raised by panelHeight before projecting, so a table at the origin with
        // height 2 projects the point (0, 2, 0).
        targetPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * panelHeight);
        
        onTable = tableScript.GetItem();
        if (onTable == null)
        {
            img.sprite = emptySlotSprite;
            if (!alwaysWantPanel)
                targetPanel.gameObject.SetActive(false);
        }
        else
        {
            img.sprite = onTable.icon;
            if (!alwaysWantPanel)
                targetPanel.gameObject.SetActive(true);
        }
    }
}
