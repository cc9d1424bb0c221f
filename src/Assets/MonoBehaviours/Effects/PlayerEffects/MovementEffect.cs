/*
 * Holds data for a player effect that shifts movement and crafting speed by fractions of their
 * defaults and swaps movement particles.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Effect", menuName = "Effects/Player Effects/MovementEffect")]
[RegisterEffectHandler(typeof(MovementEffectHandler))]
public class MovementEffect : PlayerEffect
{
    [Header("Movement Modifiers")]
    [Tooltip("Negative values for slow")]
    public float speedMultiplier;
    public float craftingMultiplier;
    public ParticleType movementParticles = ParticleType.playerParticles;
}
