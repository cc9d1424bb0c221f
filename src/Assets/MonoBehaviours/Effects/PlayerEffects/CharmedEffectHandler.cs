/*
 * Charms a player. On apply it shows the interaction prompt, drops any held object, adds the
 * status and buff particles, and enables wandering. Each tick keeps IsNormal false. Removal hides
 * the prompt, stops and disables wandering, and clears the status and particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharmedEffectHandler : PlayerEffectHandler
{
    private CharmedEffect effect;
    private PlayerInteractable interactable;
    private WanderBehaviour wanderBehaviour;

    /// <summary>
    /// The component lookups use player, which the base constructor has already taken from the
    /// target's PlayerController.
    /// </summary>
    public CharmedEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as CharmedEffect;
        interactable = player.GetComponent<PlayerInteractable>();
        wanderBehaviour = player.GetComponent<WanderBehaviour>();
    }

    protected override void OnApplyEffect()
    {
        if (interactable)
        {
            interactable.ActivatePrompt();
        }

        if (player.heldObj != null)
        {
            player.DropObject();
        }

        // The status and particles are added here whatever the duration, because this override
        // does not call the base OnApplyEffect, which checks duration.
        player.StatusEffects.Add(effect.resultingStatus);
        particlePlayer.AddNewEffectParticle(effect.buffParticles, effect.buffParticleOffset, 0f);
        player.IsNormal = false;

        if(wanderBehaviour)
        {
            wanderBehaviour.enabled = true;
        }
    }

    protected override void OnRemoveEffect()
    {
        if (interactable)
        {
            interactable.DeactivatePrompt();
        }

        if(wanderBehaviour)
        {
            wanderBehaviour.IsStopped = true;
            wanderBehaviour.enabled = false;
        }
        player.IsNormal = true;
        player.StatusEffects.Remove(effect.resultingStatus);
        particlePlayer.DestroyEffectParticles(effect.buffParticles);
    }

    protected override void OnEffectTick(float deltaTime)
    {
        base.OnEffectTick(deltaTime);
        // This is set again on every tick, so if other code sets IsNormal back to true during the
        // charm, it is false again on the next tick.
        player.IsNormal = false;
    }
}
