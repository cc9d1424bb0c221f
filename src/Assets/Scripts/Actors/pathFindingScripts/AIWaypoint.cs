/*
 * A waypoint's reachability flag. Setting IsReachable to a new value invokes every listener added
 * through AddWaypointListener, while setting the value it already holds invokes none.
 */
using UnityEngine;
using UnityEngine.Events;

public class AIWaypoint : MonoBehaviour
{
    private bool isReachable = true;
    private UnityEvent waypointModified = new UnityEvent();

    public bool IsReachable
    {
        get { return isReachable; }
        set
        {
            if (isReachable == value)
            {
                return;
            }
            isReachable = value;
            waypointModified.Invoke();
        }
    }

    public void AddWaypointListener(UnityAction action)
    {
        waypointModified.AddListener(action);
    }
}
