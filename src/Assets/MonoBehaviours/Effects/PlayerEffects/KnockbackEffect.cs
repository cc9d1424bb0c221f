/*
 * Asset type for a stun variant whose handler, KnockbackEffectHandler, also knocks the player
 * flat.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Charmed effect", menuName = "Effects/Player Effects/KnockbackEffect")]
[RegisterEffectHandler(typeof(KnockbackEffectHandler))]
public class KnockbackEffect : StunEffect
{
}
