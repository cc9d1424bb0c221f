/*
 * Shows a display copy of whatever Item the Interactable on this object currently holds. Each
 * frame Update asks the Interactable for its item. When one appears, a single copy of its realLook
 * prefab is spawned under the placeholder, with physics and collision switched off. When the item
 * is gone, the copy is destroyed. isShowing and shownObject together make sure at most one copy
 * exists; DestroyCurrentPlaceholder resets both, and the next Update respawns the copy if an item
 * is still held.
 */
using UnityEngine;

public class InteractableItemShower : MonoBehaviour
{
    private Interactable interactable;
    private Item toShow;

    [SerializeField]
    private Transform placeholder;

    bool isShowing;
    GameObject shownObject;

    // Start is called before the first frame update
    void Start()
    {
        interactable = GetComponent<Interactable>();
        isShowing = false;
        shownObject = null;

    }

    // Update is called once per frame
    void Update()
    {
        toShow = interactable.GetItem();
        if (toShow != null )
        {
            if(isShowing == false)
            {
                // The isShowing guard means a changed item is not redrawn until the current copy
                // has been removed.
                shownObject = Instantiate(toShow.realLook, placeholder.transform.position, transform.rotation);
                shownObject.transform.SetParent(placeholder.transform);
                shownObject.transform.Rotate(toShow.realLook.transform.rotation.eulerAngles);
                // The prefab's own position is reused as a local offset from the placeholder.
                shownObject.transform.localPosition = toShow.realLook.transform.position;
                // The prefab must have a Rigidbody and a Collider, or these calls throw.
                shownObject.GetComponent<Rigidbody>().isKinematic = true;
                shownObject.GetComponent<Collider>().enabled = false;
                shownObject.gameObject.tag = "Untagged";
                isShowing = true;
            }
        }  
        else 
        {
            if (isShowing == true)
            {
                Destroy(shownObject);
                shownObject = null;
                isShowing = false;
            }
        }
    }

    public void DestroyCurrentPlaceholder()
    {
        Destroy(shownObject);
        shownObject = null;
        isShowing = false;
    }
}
