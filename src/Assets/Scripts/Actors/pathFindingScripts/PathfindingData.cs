/*
 * Holds a directed graph of AIWaypoint nodes as one dictionary from each waypoint to its neighbour
 * list. It finds fewest-hop routes through that graph by breadth-first search. Both linking and
 * path queries first snap positions to the nearest reachable waypoint, so waypoints must be in the
 * graph before connections or paths are requested. Waypoints added with AddNewWaypoint relay their
 * changes through one shared UnityEvent to subscribers of AddDataModifiedListener.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PathfindingData
{
    private Dictionary<AIWaypoint, List<AIWaypoint>> waypoints;
    private UnityEvent dataModified = new UnityEvent();

    public PathfindingData()
    {
        waypoints = new Dictionary<AIWaypoint, List<AIWaypoint>>();
    }

    public void AddConnection(PathfindingLink link)
    {
        AIWaypoint x = FindNearestWaypoint(link.start.position);
        AIWaypoint y = FindNearestWaypoint(link.stop.position);
        AddConnection(x, y, link.oneWayOnly);
    }

    /// <summary>
    /// A two-way link is stored as two one-way entries, and the recursive call passes true so it
    /// adds only the reverse edge and stops. Repeated calls append duplicate neighbours, which the
    /// search absorbs through its visited set.
    /// </summary>
    public void AddConnection(AIWaypoint x, AIWaypoint y, bool oneWay = false)
    {
        if (!waypoints.ContainsKey(x))
        {
            waypoints.Add(x, new List<AIWaypoint>());
        }
        waypoints[x].Add(y);

        if (!oneWay)
        {
            AddConnection(y, x, true);
        }
    }

    /// <summary>
    /// Dictionary.Add throws if the waypoint is already a key, and only waypoints registered here
    /// get the change listener.
    /// </summary>
    public void AddNewWaypoint(AIWaypoint x, List<AIWaypoint> neighbours = null)
    {
        if (neighbours == null)
        {
            waypoints.Add(x, new List<AIWaypoint>());
        }
        else
        {
            waypoints.Add(x, neighbours);
        }
        
        x.AddWaypointListener(OnDataModified);
    }

    public List<AIWaypoint> GetPath(Vector3 start, Vector3 stop)
    {
        AIWaypoint x = FindNearestWaypoint(start);
        AIWaypoint y = FindNearestWaypoint(stop);
        return GetPath(x, y);
    }

    public List<AIWaypoint> GetPath(AIWaypoint start, AIWaypoint stop)
    {
        Dictionary<AIWaypoint, bool> visited = waypoints.ToDictionary(pair => pair.Key, pair => false);
        Dictionary<AIWaypoint, AIWaypoint> previousWaypoint = waypoints.ToDictionary(pair => pair.Key, pair => (AIWaypoint)null);
        Queue<AIWaypoint> queue = new Queue<AIWaypoint>();

        queue.Enqueue(start);
        // Marking waypoints on enqueue rather than dequeue keeps each one in the queue at most
        // once, so the first route to reach stop has the fewest hops.
        visited[start] = true;
        AIWaypoint current = start;
        while (queue.Count > 0)
        {
            current = queue.Dequeue();
            if (current == stop)
            {
                break;
            }
            foreach (AIWaypoint neighbour in waypoints[current])
            {
                if (!visited[neighbour] && neighbour.IsReachable)
                {
                    previousWaypoint[neighbour] = current; 
                    visited[neighbour] = true;
                    queue.Enqueue(neighbour);
                }
            }
        }
        List<AIWaypoint> path = new List<AIWaypoint>();
        // If the queue empties without reaching stop, current holds the last dequeued waypoint and
        // an empty list is returned.
        if (current != stop)
        {
            return path;
        }
        // Walks predecessors back from stop and then reverses. For A to B to C, the loop collects
        // C and B, then A is appended, giving A, B, C; when start equals stop the result is just
        // start.
        while (current != start && current != null)
        {
            path.Add(current);
            current = previousWaypoint[current];
        }
        if (current == null)
        {
            Debug.LogError("Pathfinding: Path reconstruction error!");
        }
        path.Add(start);
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Scans every key and skips unreachable waypoints. Ties keep the first one enumerated, and
    /// null is returned when none is reachable.
    /// </summary>
    public AIWaypoint FindNearestWaypoint(Vector3 targetPosition)
    {
        AIWaypoint nearest = null;
        float bestDistance = float.MaxValue;

        foreach (AIWaypoint node in waypoints.Keys)
        {
            if (!node.IsReachable)
            {
                continue;
            }
            float currentDistance = (node.transform.position - targetPosition).magnitude;
            if (currentDistance < bestDistance)
            {
                nearest = node;
                bestDistance = currentDistance;
            }
        }
        return nearest;
    }

    public void AddDataModifiedListener(UnityAction action)
    {
        dataModified.AddListener(action);
    }

    private void OnDataModified()
    {
        dataModified.Invoke();
    }
}
