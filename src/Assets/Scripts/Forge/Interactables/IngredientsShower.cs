/*
 * Draws a row of ingredient icons over a forge or crafting object, padded with empty-slot sprites
 * up to recipeSize. Awake creates the panel under the scene's PanelUi, and Update keeps it over
 * the object. UpdateItems only adds images, so old ones must be cleared with DeleteItems first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IngredientsShower : MonoBehaviour
{
    [SerializeField] private Transform panelForgePrefab;
    [SerializeField] private Transform panelCraftingPrefab;
    [SerializeField] private Image imagePrefab;
    [SerializeField] private float panelY = 2;
    [SerializeField] private float panelX;
    [SerializeField] private Sprite emptySlotSprite;

    private Transform targetPanel;
    [SerializeField] private int recipeSize = 2;

    public bool nightShowing = false;
    private void Awake()
    {
        if (GetComponent<ForgeScript>() != null)
        {
            // Canvas and its PanelUi child are found by name, so both must already exist when
            // Awake runs.
            targetPanel = Instantiate(panelForgePrefab, GameObject.Find("Canvas").transform.Find("PanelUi"));
        }
        else
        {
            targetPanel = Instantiate(panelCraftingPrefab, GameObject.Find("Canvas").transform.Find("PanelUi"));
        }
    }

    private void Update()
    {
        // The horizontal offset is multiplied by the sign of localScale.z, so a mirrored object
        // keeps the panel on its own side.
        targetPanel.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * panelY + Vector3.right * panelX * Mathf.Sign (transform.localScale.z)) ;
    }

    public void DeleteItems()
    {
        foreach (Transform child in targetPanel)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Adds one image per unit of quantity. For example, with recipeSize 3, {ore: 1} gives one ore
    /// icon and then two empty slots. If the icon count already reaches recipeSize, no padding is
    /// added.
    /// </summary>
    public void UpdateItems(Dictionary<Item, int> ingredients, List<Item> availableRecipes)
    {
        int i = 0;
        foreach (KeyValuePair<Item, int> entry in ingredients)
        {
            Item item = entry.Key;
            int quantity = entry.Value;
            for (int j = 0; j < quantity; j++)
            {
                Image newItem = Instantiate(imagePrefab, targetPanel);
                newItem.sprite = item.icon;
                i++;
            }
        }

        for (int j = i; j < recipeSize; j++)
        {
            Image newItem = Instantiate(imagePrefab, targetPanel);
            newItem.sprite = emptySlotSprite;
        }
    }
}
