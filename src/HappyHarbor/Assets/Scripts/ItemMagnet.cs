/*
 * Moves a RealItem tagged Interactable into the linked barrel when it enters the trigger, then
 * destroys the scene object.
 */
using UnityEngine;

public class ItemMagnet : MonoBehaviour
{
    [SerializeField] private TableScript barrel;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<RealItem>() != null)
        {
            if (other.gameObject.tag == "Interactable")
            {
                // An occupied barrel ignores the item, which stays in the scene untouched.
                if(barrel.ownedItem == null)
                {
                    barrel.ownedItem = other.gameObject.GetComponent<RealItem>().Get();
                    Destroy(other.gameObject);
                } 
            }
        }
    }
}
