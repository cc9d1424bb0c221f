using UnityEngine;

public class MovementEffectHandler : PlayerEffectHandler
{
    private MovementEffect effect;
    private PlayerParticles playerParticles;

    public MovementEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as MovementEffect;
        playerParticles = target.GetComponent<PlayerParticles>();
    }

    protected override void OnApplyEffect()
    {
        player.speed += effect.speedMultiplier * player.defaultSpeed;
        player.speed = player.speed > 0 ? player.speed : 0;
        player.craftingSpeed += effect.craftingMultiplier * player.defaultCraftingSpeed;
        player.craftingSpeed = player.craftingSpeed > 0 ? player.craftingSpeed : 0;
        playerParticles.ChangeMovementParticles(effect.movementParticles);
        base.OnApplyEffect();
    }

    protected override void OnRemoveEffect()
    {
        player.speed -= effect.speedMultiplier * player.defaultSpeed;
        player.craftingSpeed -= effect.craftingMultiplier * player.defaultCraftingSpeed;
        playerParticles.ChangeMovementParticles(playerParticles.defaultMovementParticles);
        base.OnRemoveEffect();
    }


}
