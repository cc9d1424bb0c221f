/*
 * Defines a component whose start and trigger-enter callbacks are empty.
 */
using UnityEngine;

public class MegalodonHitBox : MonoBehaviour {

	#region Unity callback methods
	void Start () {
		
	}
	
	private void OnTriggerEnter(Collider other) {
		
	}
	#endregion
}
