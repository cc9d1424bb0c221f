/*
 * Inverts the player's movement when applied and swaps in a random modifier variation at evenly
 * spaced points across the duration. The inversion is cleared on removal.
 */
using UnityEngine;

public class MovementInvertingEffectHandler : MovementEffectHandler
{
    private MovementInvertingEffect effect;
    private int count;
    public MovementInvertingEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as MovementInvertingEffect;
        count = 0;
    }

    protected override void OnApplyEffect()
    {
        base.OnApplyEffect();
        invertMovement();
    }

    protected override void OnRemoveEffect()
    {
        if (player.movInverted)
        {
            // This only runs when movInverted is true, so it always sets the flag to false.
            player.movInverted = !player.movInverted;
        }
        base.OnRemoveEffect();
    }

    /// <summary>
    /// Invert the movement controls at random on certain intervals on certain durations
    /// </summary>
    /// <param name="deltaTime">Time since last tick</param>
    protected override void OnEffectTick(float deltaTime)
    {
        base.OnEffectTick(deltaTime);

        // Elapsed time is compared with count slices of duration / effectRefreshCount. With
        // duration 9 and a count of 3, the apply pick makes count 1, so a new variation comes once
        // elapsed passes 3, then 6.
        if (effect.duration - remainingTime > (count * (effect.duration / effect.effectRefreshCount)))
        {
            invertMovement();
        }
    }

    private void invertMovement()
    {
        player.movInverted = true;

        // With no variations the inverted flag is still set, but count does not grow. Each later
        // tick then passes the check above and logs again.
        if (effect.alterationVariations.Count == 0)
        {
            Debug.Log("There are no drunken movement variations available");
        }
        else
        {
            player.movVariation = effect.alterationVariations[Random.Range(0, effect.alterationVariations.Count)];
            count++;
        }
    }

    protected override void OnEffectRefresh()
    {
        base.OnEffectRefresh();

        // Refresh resets remainingTime, so elapsed restarts at zero. Setting count to 1 schedules
        // the next pick after the first slice, as after a fresh apply.
        count = 1;
    }
}
