/*
 * Draws an aiming line each frame while drawing is on. Given a crosshair transform, it renders a
 * quadratic Bezier arc from this object down to the floor or water under the crosshair. Without
 * one, it draws a straight segment forward that stops at a Cannon-layer collider or at a fixed
 * distance. The EnableDrawing overloads need Start to have run first, because they use the
 * LineRenderer and Light fetched there. A child light follows the line's end point and is switched
 * on only during the night event.
 */
using UnityEngine;

public class TrajectoryRenderer : MonoBehaviour
{
    private Transform endObject;
    private Vector3 startPoint;
    private const float raycastLength = 25f;
    [SerializeField] private Vector3 lightOffset;

    private LineRenderer lineRenderer;
    private Light pointlight;

    //Number of segments between start position and end position
    private const int divisions = 13;
    //Max distance of the trajectory predictor for each new mineral pillow cork
    private const float corkTrajectoryMaxDistance = 7f;

    private Vector3[] trajectoryPoints;

    private bool isDrawing;

    private void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        pointlight = GetComponentInChildren<Light>();
        // Holds divisions + 1 points: index 0 is the start, index 13 is the end, and the 12 points
        // between them are interpolated.
        trajectoryPoints = new Vector3[divisions + 1];
    }

    private void Update()
    {
        if (!isDrawing)
        {
            return;
        }

        startPoint = transform.position;
        Vector3 endPoint;

        // Draws a bezier curve from the cannon to the crosshair endpoint (only for the cannon)
        if (endObject != null)
        {
            RaycastHit hit;

            int layerMask = LayerMask.GetMask(new string[] { "Floor", "Water" });

            // The return value is not checked, so a miss leaves hit.point at Vector3.zero and the
            // arc ends there.
            Physics.Raycast(endObject.position, Vector3.down, out hit, raycastLength, layerMask);
            endPoint = hit.point;

            // The control point lies halfway across the horizontal offset and is raised by twice a
            // fifth of that distance. For example, with targets 10 units apart on the flat, each
            // piece is 2 units, so the point sits 5 units out and 4 units up.
            Vector3 normalizedTotalPathPiece = (endPoint - startPoint) / 5;
            normalizedTotalPathPiece.y = 0f;

            Vector3 middlePoint = startPoint + (normalizedTotalPathPiece * 2.5f) + (Vector3.up * normalizedTotalPathPiece.magnitude * 2);

            // Compute trajectory points
            trajectoryPoints[0] = startPoint;
            trajectoryPoints[divisions] = endPoint;

            for (int i = 1; i < divisions; i++)
            {
                float t = i / (float)divisions;
                trajectoryPoints[i] = CalculateQuadraticBezierPoint(startPoint, middlePoint, endPoint, t);
            }

            // Apply trajectory points
            lineRenderer.SetPositions(trajectoryPoints);
        }
        // Draws a straight line from the cannon to the raycast endpoint (only for the corks)
        else
        {
            RaycastHit hit;
            int layerMask = 1 << LayerMask.NameToLayer("Cannon");
            if (Physics.Raycast(transform.position, transform.forward, out hit, corkTrajectoryMaxDistance, layerMask))
            {
                endPoint = hit.point;
            }
            else
            {
                endPoint = transform.position + (transform.forward * corkTrajectoryMaxDistance);
            }

            lineRenderer.SetPositions(new Vector3[] { startPoint, endPoint });
        }

        pointlight.transform.position = endPoint + lightOffset;
    }

    public void EnableDrawing()
    {
        isDrawing = true;
        lineRenderer.enabled = true;

        endObject = null;
        // The straight-line branch writes exactly two points, so the count must match.
        lineRenderer.positionCount = 2;
        
        if(GameManager.Instance.nightEventOn){
            pointlight.enabled = true;
        }
    }

    public void EnableDrawing(Transform crosshairTransform)
    {
        EnableDrawing();

        endObject = crosshairTransform;
        lineRenderer.positionCount = divisions + 1;
    }

    public void DisableDrawing()
    {
        isDrawing = false;
        lineRenderer.enabled = false;
        pointlight.enabled = false;
    }

    private Vector3 CalculateQuadraticBezierPoint(Vector3 startPoint, Vector3 middlePoint, Vector3 endPoint, float t)
    {
        float u = 1 - t;
        // At t = 0.5 this gives 0.25 of the start, 0.5 of the control point and 0.25 of the end.
        return (u * u * startPoint) + (2 * u * t * middlePoint) + (t * t * endPoint);
    }
}
