/*
 * Data that pairs an inner effect with a radius, handled by RadialEffectHandler.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New radial effect", menuName = "Effects/RadialEffect")]
[RegisterEffectHandler(typeof(RadialEffectHandler))]
public class RadialEffect : Effect
{
    public Effect effect;
    public float radius = 6;
}
