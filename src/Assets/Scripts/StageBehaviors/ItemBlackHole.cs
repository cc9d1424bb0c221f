/*
 * Moves colliders tagged Interactable that enter this trigger onto the ItemInHand layer.
 */
using UnityEngine;

public class ItemBlackHole : MonoBehaviour {
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Interactable") {
			other.gameObject.layer = LayerMask.NameToLayer("ItemInHand");
		}
	}
}
