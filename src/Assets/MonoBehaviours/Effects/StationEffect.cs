/*
 * Effect with no extra data whose handler switches a station's functionality off and back on.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Station Effects", menuName = "Effects/StationEffect")]
[RegisterEffectHandler(typeof(StationEffectHandler))]
public class StationEffect : Effect
{
}
