/*
 * A table that holds one item of any kind. Place fills it if it is empty, Get hands the item back
 * and empties it, and both notify ButtonScript of the change.
 */
using UnityEngine;

public class TableScript : Interactable
{
    int shipIndex;
    public ButtonScript buttonManager;
    // Start is called before the first frame update
    void Start()
    {
        buttonManager = ButtonScript.instance;
        Transform shipTransform = this.transform.root;
        if (shipTransform.name == "ShipB") shipIndex = 1;
        else shipIndex = 0;
    }

    /// <summary>
    /// Returns null from an empty table but still notifies ButtonScript.
    /// </summary>
    public override Item Get()
    {
        Item returnItem = ownedItem;
        buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
        ownedItem = null;
        return returnItem;
    }

    public override bool Place(Item given)
    {
        if (ownedItem != null)
        {
            return false;
        }
        ownedItem = given;
        buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
        return true;
    }

    public override bool DoAction(GameObject player)
    {
        return false;
    }

    /// <summary>
    /// Highlights when a player can set down something other than a PlayerItem on an empty table,
    /// or can pick up from a full table with empty hands.
    /// </summary>
    public override void SetHighLight(Item playerHeldItem)
    {
        if ((playerHeldItem != null && playerHeldItem.itemName != "PlayerItem" && ownedItem == null)
            || (playerHeldItem == null && ownedItem != null))
        {
            base.SetHighLight(playerHeldItem);
        }
    }
}
