/*
 * Base handler for player effects. It caches the target's PlayerController and PlayerParticles for
 * subclasses. For timed effects it adds the configured status and buff particles on apply and
 * removes them on removal.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// A class to be extended by effects that are applied to the player.
/// </summary>
public class PlayerEffectHandler : EffectHandler
{
    private PlayerEffect effect;
    protected PlayerController player;
    protected PlayerParticles particlePlayer;
    public PlayerEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as PlayerEffect;
        
        // Cache useful data
        player = target.GetComponent<PlayerController>();
        
        // This only logs, so construction continues with player left null.
        if(player == null)
        {
            Debug.LogError("Target of effect is not a Player!");
        }
        particlePlayer = target.GetComponent<PlayerParticles>();
    }

    protected override void OnApplyEffect()
    {
        // One-time effects with duration 0 get neither status nor particles. OnRemoveEffect
        // applies the same check, so add and remove stay paired.
        if (effect.duration > 0)
        {
            player.StatusEffects.Add(effect.resultingStatus);
            particlePlayer.AddNewEffectParticle(effect.buffParticles, effect.buffParticleOffset, 0f);
        }
    }

    protected override void OnRemoveEffect()
    {
        if (effect.duration > 0)
        {
            player.StatusEffects.Remove(effect.resultingStatus);
            particlePlayer.DestroyEffectParticles(effect.buffParticles);
        }
    }
}
