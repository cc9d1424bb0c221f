/*
 * Holds start and stop transforms plus a one-way flag as serialized data.
 */
using UnityEngine;

public class PathfindingLink : MonoBehaviour
{
    public Transform start;
    public Transform stop;
    public bool oneWayOnly;
}
