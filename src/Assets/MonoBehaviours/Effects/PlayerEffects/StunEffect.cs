/*
 * Asset type for a player stun, handled by StunEffectHandler, which locks movement and
 * interaction.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Stun effect", menuName = "Effects/Player Effects/StunEffect")]
[RegisterEffectHandler(typeof(StunEffectHandler))]
public class StunEffect : PlayerEffect
{
}
