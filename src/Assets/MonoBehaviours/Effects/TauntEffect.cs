/*
 * Effect with no extra data whose handler taunts each player under the target's root.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Taunt Effect", menuName = "Effects/TauntEffect")]
[RegisterEffectHandler(typeof(TauntEffectHandler))]
public class TauntEffect : Effect
{ }
