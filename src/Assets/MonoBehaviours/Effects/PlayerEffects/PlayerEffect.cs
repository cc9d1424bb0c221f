/*
 * Base data for effects on a player: the status added to the player's StatusEffects and the buff
 * particles shown while a timed effect lasts, placed at buffParticleOffset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Effect", menuName = "Effects/Player Effects/PlayerEffect")]
[RegisterEffectHandler(typeof(PlayerEffectHandler))]
public class PlayerEffect : Effect
{
    [Header("Buff VFX")]
    public ParticleType buffParticles;
    [Header("Player Status")]
    public PlayerStatus resultingStatus = PlayerStatus.Energized;
    public Vector3 buffParticleOffset = Vector3.zero;
}
