/*
 * Gives a spawned scenery object a random speed, a random scale and an optional random yaw at
 * start. It then moves the object a fixed distance and destroys it on arrival.
 */
using UnityEngine;

public class EnvironmentalMover : MonoBehaviour
{
    [Header("Check what you want.")]
    [SerializeField]
    bool randomRotationOnStart;
    [SerializeField]
    bool randomScaleAllAxis;

    [Header("Stats.")]
    [SerializeField]
    float minSpeed;
    [SerializeField]
    float maxSpeed;
    [SerializeField]
    float minScale;
    [SerializeField]
    float maxScale;
    [SerializeField]
    float travelDistance;

    Vector3 destination;
    float speed;

    // Use this for initialization
    void Start ()
    {
        //Random Speed
        speed = Random.Range(minSpeed, maxSpeed);

        //Get a random Scale.
        if (randomScaleAllAxis)
        {
            float scaleX = Random.Range(minScale, maxScale);
            float scaleY = Random.Range(minScale, maxScale);
            float scaleZ = Random.Range(minScale, maxScale);
            // Each axis is drawn separately, so shapes stretch, while the other branch keeps
            // proportions with one shared factor.
            transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        }
        else
        {
            float scaleXYZ = Random.Range(minScale, maxScale);
            transform.localScale = new Vector3(scaleXYZ, scaleXYZ, scaleXYZ);
        }

        if (randomRotationOnStart)
        {
            // Integer Random.Range yields whole degrees from 0 to 359.
            float angle = Random.Range(0, 360);
            transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
        }

        // The path uses world forward, not the object's facing, so the random yaw changes only its
        // orientation.
        destination = transform.position + (Vector3.forward * travelDistance);

    }

    // Update is called once per frame
    void Update ()
    {
        //Move the model forward. Destroy the model when the destination is reached.
        float step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, destination, step);

        // MoveTowards never overshoots, so the position reaches the destination exactly and the
        // equality check ends the object.
        if (transform.position == destination)
        {
            Destroy(gameObject);
        }
    }
}
