/*
 * Every timeBetweenDirectionChanges seconds, picks a random target within maxWanderDistance on the
 * horizontal plane, then lets the TargetFollower base move toward it.
 */
using UnityEngine;

public class WanderBehaviour : TargetFollower
{
    public float timeBetweenDirectionChanges = 1f;
    [Header("Wander Parameters")]
    public float maxWanderDistance;
    float lastChange;

    public override void Reset()
    {
        base.Reset();
        // Makes the Move check Time.time >= Time.deltaTime, so the next Move normally picks a
        // target at once.
        lastChange = Time.deltaTime - timeBetweenDirectionChanges;
        IsStopped = false;
    }

    public override void Move()
    {
        if (Time.time >= lastChange + timeBetweenDirectionChanges)
        {
            Vector2 randomCircle = Random.insideUnitCircle * maxWanderDistance;
            Vector3 offset = new Vector3(randomCircle.x, 0, randomCircle.y);
            targetPos = rigidBody.position + offset;
            lastChange = Time.time;
        }

        // Holds the target at the body's own height so only the horizontal offset matters.
        targetPos.y = rigidBody.position.y;
        base.Move();
    }
}
