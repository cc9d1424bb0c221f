/*
 * Asset type for a player effect whose handler, created from the attribute, is
 * CharmedEffectHandler.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Charmed effect", menuName = "Effects/Player Effects/CharmedEffect")]
[RegisterEffectHandler(typeof(CharmedEffectHandler))]
public class CharmedEffect : PlayerEffect
{ }
