/*
 * Moves a spawned megalodon toward a target point at a fixed speed and destroys any object that
 * enters its trigger. When it reaches the target, it clears the active flag on the Megalodon event
 * and destroys itself.
 */
using UnityEngine;

public class MegalodonController : MonoBehaviour {

	float moveSpeed;
	Vector3 targetPos;

	#region Unity calback methods
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, targetPos, (moveSpeed * Time.deltaTime));
		if(transform.position == targetPos)
		{
			RandomEventManager.instance.GetComponentInChildren<Megalodon>().eventActive = false;
			Destroy(this.gameObject);
		}
	}
	
	#endregion

	#region public methods

	public void SetParameters(float moveSpeed, Vector3 initPos, Vector3 targetPos)
	{
		this.targetPos = targetPos;
		this.moveSpeed = moveSpeed;
	}

	#endregion
	private void OnTriggerEnter(Collider other) {
		Destroy(other.gameObject);
	}

}
