using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PlayerController))]
public class PlayerInteractable : Interactable {

	public List<PlayerStatus> interactableStates;

	private PlayerController playerController;
	private PathFollower pathFollower;
	private GameObject prompt;

	private int timesPromptActivated;

	[SerializeField] private Transform curvyTextPrefab;
	private Transform curvyText;

	void Start() {
		playerController = GetComponent<PlayerController>();
		pathFollower = GetComponent<PathFollower>();
		if(pathFollower == null) {
			Debug.LogError("No PathFollower script!");
		}

		prompt = Instantiate(ButtonScript.instance.PrefabX, GameObject.Find("Canvas").transform);
		prompt.SetActive(false);

		timesPromptActivated = 0;
		curvyText = Instantiate(curvyTextPrefab, InGameManager.Instance.panelUi.transform);
		curvyText.gameObject.SetActive(false);
	}

	public override Item Get() {
		if(playerController.heldObj != null) {
			playerController.DropObject();  // if the player wants to repair the ship
										 	// we drop the item in its hands
		}
		Item item = ownedItem;
		ownedItem = null;
		Destroy(gameObject);
		return item;
	}

	public override bool Place(Item given) {
		// it's a player, you can't place on it!
		// although, maybe you could be mean and
		// put something in their pants...
		return false;
	}

	// Almost the same code of Table, but we have 2 tags to clean
	public override bool DoAction(GameObject player) {
		foreach (PlayerStatus status in interactableStates) {
			if (playerController.StatusEffects.Contains(status)) {
				switch (status) {
					case PlayerStatus.Charmed:
						player.GetComponent<PlayerController>().DoExtinguishAnimation();
						break;
					case PlayerStatus.Knockout:
						gameObject.GetComponent<Animator>().SetBool("helped", true);
						break;
					default:
						break;
				}
				BuffManager.Instance.RemovePlayerEffects(gameObject, status);
			}
		}
		return true;
	}

	void Update() {
		if(!playerController.IsNormal) {
			// here's a few lines to display panel over player's head
			curvyText.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 3);

			// also a few line to display button X
			if (prompt.activeSelf) {
				prompt.transform.position = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 4);
			}
        }
    }

	public void ActivatePrompt() {
		timesPromptActivated++;
		if(timesPromptActivated > 0) {
			curvyText.gameObject.SetActive(true);
			curvyText.GetComponent<SequenceText>().WavyAnimation(true);
		}
	}
	public void DeactivatePrompt() {
		timesPromptActivated--;
		timesPromptActivated = timesPromptActivated>=0 ? timesPromptActivated:0;
		if (timesPromptActivated == 0) {
			if(curvyText.gameObject.activeSelf) {
				curvyText.GetComponent<SequenceText>().WavyAnimation(false);
			}
			GetComponent<ShowHints>().UnShowButton();
			curvyText.gameObject.SetActive(false);
		}
	}

	public override void SetHighLight(Item playerHeldItem) {
		if(!playerController.IsNormal) {
			GetComponent<ShowHints>().ShowButton(1);
        }
	}

	public override void UnsetHighLight() {
		if(!highlighted) {
			if(GetComponent<ShowHints>().done) {
				GetComponent<ShowHints>().UnShowButton();
            }
		}
	}
}
