/*
 * Stuns a player. On apply it disables movement and interaction, shows the prompt and stops every
 * AIMovementBehavior on the player. Each tick reapplies those locks. Removal restores them, then
 * the base removes the status and particles.
 */
using UnityEngine;

public class StunEffectHandler : PlayerEffectHandler
{
    private StunEffect effect;
    private PlayerInteractable interactable;
    private AIMovementBehavior[] behaviours;

    public StunEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as StunEffect;
        interactable = player.GetComponent<PlayerInteractable>();
        // All AIMovementBehavior components are captured once, at construction. Components added
        // later are neither stopped nor resumed.
        behaviours = player.GetComponents<AIMovementBehavior>();
    }

    protected override void OnApplyEffect()
    {
        player.isAbleToInteract = false;
        player.canMove = false;
        if (interactable)
        {
            interactable.ActivatePrompt();
        }
        foreach (var behaviour in behaviours)
        {
            behaviour.IsStopped = true;
        }
        player.IsNormal = false;
        // The base call comes after the locks, so the status and particles are added once the
        // player is already stopped.
        base.OnApplyEffect();
    }

    protected override void OnRemoveEffect()
    {
        player.isAbleToInteract = true;
        player.canMove = true;
        if (interactable)
        {
            interactable.DeactivatePrompt();
        }
        foreach (var behaviour in behaviours)
        {
            behaviour.IsStopped = false;
        }
        player.IsNormal = true;
        base.OnRemoveEffect();
    }
    /// <summary>
    /// The locks are set again on every tick, so they stay in force even if other code re-enables
    /// movement, interaction or behaviours during the stun.
    /// </summary>
    protected override void OnEffectTick(float deltaTime)
    {
        base.OnEffectTick(deltaTime);
        foreach (var behaviour in behaviours)
        {
            behaviour.IsStopped = true;
        }
        player.isAbleToInteract = false;
        player.canMove = false;
        player.IsNormal = false;
    }
}
