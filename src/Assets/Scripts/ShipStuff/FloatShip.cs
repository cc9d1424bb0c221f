/*
 * Makes a ship bob and rock around the pose it had at Start, using sine and cosine of elapsed
 * time. Ship 0 moves mirrored against the others.
 */
using UnityEngine;

public class FloatShip : MonoBehaviour {
	
	public float height = 0.2f;
	public float speedY = 2f;
	public float speedX = 1f;
	public float speedZ = 1f;
	public float amplitudeZ = 0.5f;
	public float amplitudeX = 100f;
	public float rotateSpeedX = 1f;
	public float rotateSpeedZ = 1f;
	private Vector3 initialPosition;
	private Vector3 initialRotation;
	private float time;

	public int idShip;
	private float sign;

	void Start() {
		if (idShip == 0) {
			sign = -1;
		} else {
			sign = 1;
		}

		time = 0f;
		initialPosition = transform.position;
		initialRotation = transform.eulerAngles;
	}

	void FixedUpdate() {
		// The offset is subtracted from the start position. At time 0, with sign 1 and the
		// defaults, the ship sits 100 lower on x and 0.2 lower on y.
		transform.position = initialPosition - new Vector3(sign * Mathf.Cos(speedX * time) * amplitudeX, Mathf.Cos(speedY * time) * height, sign*Mathf.Sin(speedZ * time) * amplitudeZ);
		transform.eulerAngles = initialRotation + new Vector3(sign*Mathf.Cos(speedY * time)*rotateSpeedX, 0, sign*Mathf.Cos(time)*rotateSpeedZ);
	}

	void Update() {
		// Time advances per frame but is read in FixedUpdate, so several physics steps can see the
		// same value.
		time += Time.deltaTime;
	}
}
