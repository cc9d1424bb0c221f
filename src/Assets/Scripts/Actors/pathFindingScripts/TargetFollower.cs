/*
 * Steers a rigidbody toward a target object or a fixed position each time Move runs. It turns
 * toward the horizontal direction, accelerates, caps speed so it eases in near the goal, and lifts
 * itself while the goal is higher. Jump applies one impulse that cannot repeat until the next
 * collision.
 */
using UnityEngine;

public class TargetFollower : AIMovementBehavior
{
    protected Vector3 direction;
    protected bool isJumping;

    [Header("Movement parameters")]
    public float maxSpeed = 4.0f;
    public float angularSpeed = 15.0f;
    public float acceleration = 7.0f;
    public float slowRadius = 2.0f;
    public float stoppingDistance = 1f;
    public float stepHeight = 1f;
    public bool canJump = true;
    public float jumpForce = 200f;

    public override void Reset()
    {
        base.Reset();
        isStopped = true;
        Target = null;
        targetPos = Vector3.zero;
        isJumping = false;
        direction = Vector3.zero;
    }

    public override void Move()
    {
        if (IsStopped)
        {
            // Horizontal motion is cancelled but vertical velocity is kept, so falling and gravity
            // still apply while stopped.
            rigidBody.velocity = Vector3.up * rigidBody.velocity.y;
            particlePlayer.PlayMovementEffects();
            return;
        }

        if (Target != null)
        {
            targetPos = Target.transform.position;
        }

        direction = targetPos - transform.position;
        float distance = direction.magnitude;
        direction = direction.normalized;
        Vector3 lookDirection = Vector3.ProjectOnPlane(direction, Vector3.up);
        rigidBody.rotation = Quaternion.Lerp(rigidBody.rotation, Quaternion.LookRotation(lookDirection), angularSpeed * Time.deltaTime);

        rigidBody.velocity += lookDirection * acceleration * Time.deltaTime;

        // Speed ramps down linearly inside slowRadius: with maxSpeed 4 and slowRadius 2, a
        // distance of 1 caps speed at 2.
        float targetSpeed = maxSpeed * Mathf.Min(1, distance / slowRadius);
                
        if (rigidBody.velocity.magnitude > targetSpeed)
        {
            rigidBody.velocity = lookDirection * targetSpeed + Vector3.up * rigidBody.velocity.y;
        }

        if (Vector3.Dot(Vector3.up, direction) > 0 && canJump)
        {
            // The lift cancels gravity and adds stepHeight on top, so while the goal is above, the
            // body gains upward speed at stepHeight per second squared, which is 1 with the
            // default.
            rigidBody.velocity += Vector3.up * (stepHeight - Physics.gravity.y) * Time.deltaTime;
        }

        particlePlayer.PlayMovementEffects();
    }

    public override void Jump()
    {
        if (isJumping || !canJump)
        {
            return;
        }

        rigidBody.AddForce(jumpForce * Vector3.up);
        isJumping = true;
    }

    /// <summary>
    /// Any collision, not only with the ground, clears the flag and allows the next jump.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        isJumping = false;
    }
}
