/*
 * Finds, each physics step, the nearest object in this trigger volume that the player could act
 * on, and keeps its highlight in step with that choice. OnTriggerStay compares each overlapping
 * candidate with closestObj and closestDist, and FixedUpdate publishes isColliding and clears the
 * choice for the next step.
 */
using UnityEngine;

public class PlayerVisionScript : MonoBehaviour {

	private float closestDist = 100;
	public Collider closestObj = null;

	public bool isColliding = false;
	private float currentDist;
	private bool foundInteractable = false;

	private Material highlightMat;
	private Transform playerTransform;
	private PlayerController player;
	private InGameManager manager;

	void Start() {
		manager = FindObjectOfType<InGameManager>();
		highlightMat = manager.highlightMaterial;
		playerTransform = GetComponent<Transform>();
		player = GetComponentInParent<PlayerController>();
		if(player == null) {
			Debug.Log("PlayerVision: Missing Player Controller on parent GameObject!");
		}
	}

	/// <summary>
	/// Trigger callbacks run after FixedUpdate in Unity's physics step, so this reads what the
	/// previous step found.
	/// </summary>
	void FixedUpdate() {

		if (!foundInteractable) {
			isColliding = false;
		} else {
			isColliding = true;
		}

		if (CanHighlight() && !foundInteractable) {
			closestObj.GetComponent<Interactable>().UnsetHighLight();

		}
		foundInteractable = false;
		closestObj = null;
		closestDist = 100;
	}
	
	private void OnTriggerStay(Collider other) {

		// && binds tighter than ||, so this accepts any Interactable, or a Player only when that
		// player is not in the normal state.
		if (other.CompareTag("Interactable") || other.CompareTag("Player") && !other.gameObject.GetComponent<PlayerController>().IsNormal) {
			
			foundInteractable = true;
			currentDist = Vector3.Distance(playerTransform.position, other.transform.position);

			if (currentDist < closestDist || closestObj == null) {

				// CanHighlight looks at closestObj, so calling it before and after the swap clears
				// the old highlight and sets the new one.
				if (CanHighlight()) {
					closestObj.GetComponent<Interactable>().UnsetHighLight();
				}
				closestDist = currentDist;
				closestObj = other;
				if (CanHighlight()) {
					closestObj.GetComponent<Interactable>().SetHighLight(player.heldObj);
				}
			}
		}

	}

	/// <summary>
	/// While taunted, only broken or taunt tiles qualify; otherwise holding an object rules out
	/// broken tiles and players, and anything else qualifies.
	/// </summary>
	private bool CanHighlight() {
		if (!player.IsNormal) {
			return false;  // if player is in non-normal state, you can't do anything else!
		}

        //  if the player is taunted & in tile is broken or taunted he can highlight
        if (player.isTaunted > 0) { 
			if (closestObj != null) {
				if (closestObj.GetComponent<ShipTileBroken>() != null) {
					return true;
				} else if (closestObj.GetComponent<ShipTileTaunt>() != null) {
					return true;
				}
			}
		} else {
			if (closestObj != null) {
				if (player.heldObj != null) {
					if (closestObj.GetComponent<ShipTileBroken>() != null) {
						return false;
					}
					if(closestObj.GetComponent<PlayerController>() != null) {
						return false;  // i want to be only able to highlight player if clearHands is on
					}
				}
				return true;
			}
		}
		return false;
	}

	public Collider GetClosestObject() {
		return closestObj;
	}
}
