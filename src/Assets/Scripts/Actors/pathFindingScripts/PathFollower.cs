/*
 * Follows a waypoint path to Target instead of heading straight for it. The path comes from the
 * ship waypoint data for the player's team and stays cached until Target changes, Reset runs or
 * that data reports a change. When stopped, with no Target, or once every waypoint has been
 * passed, the base Move steers for Target itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFollower : TargetFollower
{
    private PathfindingData waypoints;
    private List<AIWaypoint> path;
    private GameObject pathTarget;

    public override void Reset()
    {
        base.Reset();
        path = null;
        pathTarget = null;
    }

    public override void Move()
    {
        if (IsStopped || Target == null)
        {
            base.Move();
            return;
        }

        if (path == null || pathTarget != Target)
        {
            FindPath();
        }

        while (path.Count > 0 && Vector3.ProjectOnPlane(path[0].transform.position - transform.position, Vector3.up).magnitude < stoppingDistance)
        {
            path.RemoveAt(0);
        }

        if (path.Count == 0)
        {
            base.Move();
            return;
        }

        // Target is swapped to the next waypoint only for the base Move call and then restored, so
        // the cache check on the next step still compares against the real goal.
        GameObject finalTarget = Target;
        Target = path[0].gameObject;
        base.Move();
        Target = finalTarget;
    }

    private void FindPath()
    {
        if (waypoints == null)
        {
            waypoints = InGameManager.Instance.GetShipWaypoints(player.playerTeam - 1);
            waypoints.AddDataModifiedListener(OnPathModified);
        }

        path = waypoints.GetPath(transform.position, Target.transform.position);
        pathTarget = Target;
    }

    private void OnPathModified()
    {
        path = null;
    }
}
