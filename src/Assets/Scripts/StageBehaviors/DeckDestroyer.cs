using UnityEngine;

public class DeckDestroyer : MonoBehaviour {
	void Start() {
		Destroy(gameObject);
	}

	// Update is called once per frame
	void Update() {

	}
}
