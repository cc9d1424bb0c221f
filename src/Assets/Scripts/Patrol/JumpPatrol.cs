/*
 * Loops the object through jumpPoints at moveSpeed units per second, starting snapped to the first
 * point.
 */
using UnityEngine;

public class JumpPatrol : MonoBehaviour {
	// The points to move between
	public Transform[] jumpPoints;
	// Speed to move
	public float moveSpeed;
	// Position between points
    int currentPoint;

    void Start () {
        transform.position = jumpPoints[0].position;
        currentPoint = 0;
    }

	void Update () {
        // Exact equality works because MoveTowards lands exactly on the target once the step
        // covers the remaining distance.
        if (transform.position == jumpPoints[currentPoint].position)
        {
            currentPoint++;
        }
        // With 3 points, reaching index 2 gives 3, which wraps to 0.
        if (currentPoint >= jumpPoints.Length)
        {
            currentPoint = 0;
        }
        transform.position = Vector3.MoveTowards(transform.position, jumpPoints[currentPoint].position, moveSpeed * Time.deltaTime);
    }
}
