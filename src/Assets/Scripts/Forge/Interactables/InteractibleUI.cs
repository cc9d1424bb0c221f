/*
 * Shows a one-slot panel over the object with the icon of the item returned by the sibling
 * Interactable, or the empty-slot sprite when it returns null. With alwaysWantPanel set, the panel
 * stays visible and only its sprite changes; otherwise it shows only while an item is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractibleUI : MonoBehaviour
{
    [SerializeField] private Transform panelPrefab;
    [SerializeField] private Image imagePrefab;
    [SerializeField] private float panelHeight = 2;
    [SerializeField] private Sprite emptySlotSprite;

    [SerializeField] private bool alwaysWantPanel;

    private Transform targetPanel;
    private Interactable interactable;

    private Item onTable;
    private Image img;

    private void Start()
    {
        // Parented straight under the Canvas object found by name, so a Canvas must exist by
        // Start.
        targetPanel = Instantiate(panelPrefab, GameObject.Find("Canvas").transform);
        interactable = GetComponent<Interactable>();
        img = Instantiate(imagePrefab, targetPanel);
        img.sprite = emptySlotSprite;
        if(!alwaysWantPanel)targetPanel.gameObject.SetActive(false);
    }

    private void Update()
    {

        targetPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * panelHeight);

        onTable = interactable.GetItem();
        if (onTable == null)
        {
            img.sprite = emptySlotSprite;
            if (!alwaysWantPanel) targetPanel.gameObject.SetActive(false);
        }
        else
        {
            img.sprite = onTable.icon;
            if (!alwaysWantPanel) targetPanel.gameObject.SetActive(true);
        }

    }
}
