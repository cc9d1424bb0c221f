/*
 * Taunts players by counting. Apply increments isTaunted on each PlayerController under the
 * target's root transform, and removal decrements it, so overlapping taunts stack.
 */
using UnityEngine;

public class TauntEffectHandler : EffectHandler
{
    private TauntEffect effect;
    public TauntEffectHandler(Effect e, GameObject target) : base(e, target)
    { }

    protected override void OnApplyEffect()
    {
        PlayerController[] Players = Target.transform.root.GetComponentsInChildren<PlayerController>();
        if (Players.Length == 0)
        {
            Debug.Log("TauntEffect failed to find player controllers");
        }

        foreach (var player in Players)
        {
            player.isTaunted++;
        }

    }

    protected override void OnRemoveEffect()
    {
        // Players are searched again at removal. A player added under the root in between gets a
        // decrement without a matching increment, and a player moved out never gets its decrement.
        PlayerController[] Players = Target.transform.root.GetComponentsInChildren<PlayerController>();
        if (Players.Length == 0)
        {
            Debug.Log("TauntEffect failed to find player controllers");
        }

        foreach (var player in Players)
        {
            player.isTaunted--;
        }
    }

}
