/*
 * An abstract base for AI movement on an object that also has a Rigidbody and a PlayerController.
 * While it is enabled, it flags the player as AI-controlled, sets that flag again on every physics
 * step and then calls the subclass's Move. Disabling it clears the flag, and each enable first
 * calls Reset so subclasses can clear their state.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(PlayerController))]
public abstract class AIMovementBehavior : MonoBehaviour
{
    protected bool isStopped;
    protected Vector3 targetPos;
    protected Rigidbody rigidBody;
    protected PlayerParticles particlePlayer;
    protected PlayerController player;

    public bool IsStopped
    {
        get { return isStopped; }
        set { isStopped = value; }
    }

    public GameObject Target { get; set; }

    private void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        particlePlayer = GetComponent<PlayerParticles>();
        player = GetComponent<PlayerController>();
    }

    private void OnEnable()
    {
        Reset();
        player.ControlledByAI = true;
    }

    private void OnDisable()
    {
        player.ControlledByAI = false;
    }

    private void FixedUpdate()
    {
        player.ControlledByAI = true;
        Move();
    }

    public virtual void Reset()
    {
    }

    public abstract void Move();

    public abstract void Jump();
}
