/*
 * Shows a screen-space panel with the icon of the item returned by the sibling Interactable, but
 * only while the sibling CraftingSystem holds no ingredients. Start picks the forge or crafting
 * panel prefab, then Update keeps the panel over the object and switches it on or off every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftedUI : MonoBehaviour
{
    [SerializeField] private Transform panelForgePrefab;
    [SerializeField] private Transform panelCraftingPrefab;
    [SerializeField] private Image imagePrefab;
    [SerializeField] private float panelY = 2;
    [SerializeField] private float panelX;

    private CraftingSystem craftingsystem;
    private Transform targetPanel;

    private Interactable interactable;

    private Item onTable;
    private Image img;

    private bool nightShowing = false;

    private void Start()
    {
        // A ForgeScript on the same object selects the forge panel variant; any other object gets
        // the crafting one.
        if (GetComponent<ForgeScript>() != null) targetPanel = Instantiate(panelForgePrefab, InGameManager.Instance.panelUi.transform);
        else targetPanel = Instantiate(panelCraftingPrefab, InGameManager.Instance.panelUi.transform);

        craftingsystem = GetComponent<CraftingSystem>();

        interactable = GetComponent<Interactable>();
        // One image is created here and reused; Update only swaps its sprite.
        img = Instantiate(imagePrefab, targetPanel);
        img.sprite = null;
    }

    private void Update()
    {

        // Re-projected each frame so the panel follows the object on screen, offset panelY up and
        // panelX right in world units.
        targetPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * panelY + Vector3.right * panelX);

        onTable = interactable.GetItem();
        if (onTable != null && craftingsystem.GetIngredients().Count == 0)
        {
                targetPanel.gameObject.SetActive(true);
                img.sprite = onTable.icon;

        }
        else
        {
            targetPanel.gameObject.SetActive(false);
        }
    }

}
