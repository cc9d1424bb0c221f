/*
 * An item lying in the world. It destroys itself once taken or once it falls below y = -10; a
 * fallen HotPotato-layer object asks HotPotato to respawn first.
 */
using UnityEngine;

public class RealItem : Interactable
{
    private void Update()
    {
        if (transform.position.y < -10.0f)
        {
            if(gameObject.layer == LayerMask.NameToLayer("HotPotato"))
            {
                FindObjectOfType<HotPotato>().SpawnOnCurrentShip();
            }
            Destroy(gameObject);
        }
        // Get clears ownedItem, so the object disappears the frame after pickup.
        if (ownedItem == null)
        {
            Destroy(gameObject);
        }
    }

    public override Item Get()
    {
        Item returnItem = ownedItem;
        ownedItem = null;
        return returnItem;
    }

    public override bool DoAction(GameObject player)
    {
        return false;
    }

    public override bool Place(Item given)
    {
        return false;
    }

    /// <summary>
    /// Highlighting only happens while the player's hands are empty.
    /// </summary>
    public override void SetHighLight(Item playerHeldItem)
    {
        if (playerHeldItem == null)
        {
            base.SetHighLight(playerHeldItem);
        }
    }
}
