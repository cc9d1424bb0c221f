/*
 * Applies a MovementEffect to a player by adding scaled default speeds and switching particles,
 * then on removal subtracts those stored amounts and restores the default particles.
 */
using UnityEngine;

public class MovementEffectHandler : PlayerEffectHandler
{
    private MovementEffect effect;
    private PlayerParticles playerParticles;
    private float speedChange, craftingChange;

    public MovementEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as MovementEffect;
        playerParticles = target.GetComponent<PlayerParticles>();
    }

    protected override void OnApplyEffect()
    {
        // Clamped at minus the current speed so it never drops below zero; e.g. speed 2, default
        // 4, multiplier -0.75 gives max(-3, -2) = -2.
        speedChange = Mathf.Max(effect.speedMultiplier * player.defaultSpeed, -player.speed);
        player.speed += speedChange;
        craftingChange = Mathf.Max(effect.craftingMultiplier * player.defaultCraftingSpeed, -player.craftingSpeed);
        player.craftingSpeed += craftingChange;
        playerParticles.ChangeMovementParticles(effect.movementParticles);
        base.OnApplyEffect();
    }

    protected override void OnRemoveEffect()
    {
        player.speed -= speedChange;
        player.craftingSpeed -= craftingChange;
        playerParticles.ChangeMovementParticles(playerParticles.defaultMovementParticles);
        base.OnRemoveEffect();
    }


}
