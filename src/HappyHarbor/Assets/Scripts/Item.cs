/*
 * Defines an item asset, made from the editor's asset menu, holding its scene model, icon, display
 * name, type, crafting time and a recipe of ingredient items paired with quantities.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Ingredient", menuName = "Items/Item")]
public class Item : ScriptableObject
{
    public GameObject realLook;
    public Sprite icon;
    [Header("Crafting recipe")]
    [SerializeField] public List<Item> ingredients;
    [Tooltip("Quantities for each ingredient")]
    public List<int> quantities;
    [SerializeField] private ItemType itemType;

    public float craftingDuration;

    public string itemName = "New Item";  
    public ItemType GetItemType()
    {
        return itemType;
    }
}
