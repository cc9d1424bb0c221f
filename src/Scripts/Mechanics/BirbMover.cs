using UnityEngine;

public class BirbMover : MonoBehaviour
{
    [Header("Check what you want.")]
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
    Transform centerPoint;
    float speed;

    // Use this for initialization
    void Start ()
    {
        //Adjust the height to the center point of the circle.
        transform.position = new Vector3(transform.position.x, centerPoint.position.y, transform.position.z);

        //Set rotation towards center point.
        transform.LookAt(centerPoint);

        //Random Speed
        speed = Random.Range(minSpeed, maxSpeed);

        //Get a random Scale.
        if (randomScaleAllAxis)
        {
            float scaleX = Random.Range(minScale, maxScale);
            float scaleY = Random.Range(minScale, maxScale);
            float scaleZ = Random.Range(minScale, maxScale);
            transform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        }
        else
        {
            float scaleXYZ = Random.Range(minScale, maxScale);
            transform.localScale = new Vector3(scaleXYZ, scaleXYZ, scaleXYZ); 
        }

        destination = transform.position + (transform.forward * travelDistance);

    }

    // Update is called once per frame
    void Update ()
    {
        //Move the model forward. Destroy the model when the destination is reached.
        float step = speed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, destination, step);

        if (transform.position == destination)
        {
            Destroy(gameObject);
        }
    }

    public void SetCenterPoint(Transform point)
    {
        centerPoint = point;
    }
}
