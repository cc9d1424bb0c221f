/*
 * Shows a cannon's UI panel when it enters this trigger and hides it when it leaves, but only
 * while the Nightfall event is active.
 */
using UnityEngine;

public class PlayerUIVision : MonoBehaviour {

	private void OnTriggerEnter(Collider other) {
		if (RandomEventManager.instance.GetComponentInChildren<Nightfall>().eventActive) {
			if (other.gameObject.GetComponent<CannonUI>() != null) {
				other.gameObject.GetComponent<CannonUI>().SetPanel(true);
            }
		}
	}

	private void OnTriggerExit(Collider other) {
		// When the event is not active, exits are ignored, so the panel keeps whatever state it
		// had.
		if (RandomEventManager.instance.GetComponentInChildren<Nightfall>().eventActive) {
			if (other.gameObject.GetComponent<CannonUI>() != null) {
				other.gameObject.GetComponent<CannonUI>().SetPanel(false);
			}
		}
	}
}
