using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// BuffManager is a singleton that will process all cases where "buffs" (PlayerBuffs) need to be removed or refreshed.
/// These buffs are implemented as an EffectHandler.
/// </summary>
public class BuffManager : MonoBehaviour
{
    // Map of each gameobject -> all effects registered on it
    private Dictionary<GameObject, List<EffectHandler>> activeEffects
        = new Dictionary<GameObject, List<EffectHandler>>();

    private static BuffManager instance = null;

    public static BuffManager Instance => instance;

    private void Awake()
    { // Prevent multiple buffmanagers from existing
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public bool RegisterEffect(EffectHandler effect)
    { // Return whether or not the registration is new
        EffectHandler preExisting = null;
        try
        {
            // A target seen for the first time throws here, and the catch gives it an empty list
            // so the add below works. Finished handlers are skipped, so an expired match is added
            // again rather than refreshed.
            preExisting = activeEffects[effect.Target]
                .Find((eHandler) => eHandler.Equals(effect) && !eHandler.IsFinished);
        }
        catch (KeyNotFoundException)
        {
            activeEffects.Add(effect.Target, new List<EffectHandler>());
        }

        // A live equal effect is refreshed instead of stacked, and false tells the caller nothing
        // new was added.
        if (preExisting != null)
        {
            preExisting.Refresh();
            return false;
        }
        activeEffects[effect.Target].Add(effect);
        return true;
    }

    /// <summary>
    /// Remove only the buffs associated with a specific player
    /// </summary>
    /// <param name="player"></param>
    /// <param name="oldStatus"></param>
    public void RemovePlayerEffects(GameObject player, PlayerStatus oldStatus)
    {
        List<EffectHandler> findAll;
        try
        {
            // ToList copies the matches, so removing from the player's list in the loop below does
            // not change the sequence being walked.
            findAll = activeEffects[player].Where((buff) =>
                buff.Effect is PlayerEffect
                && (buff.Effect as PlayerEffect).resultingStatus == oldStatus
            ).ToList();
        }
        catch (KeyNotFoundException)
        {
            return; // The given gameobject has no buffs so can silently return
        }

        foreach(EffectHandler handler in findAll)
        {
            handler.RemoveEffect();
            activeEffects[player].Remove(handler);
        }
    }

    public void ClearEffectsOnTarget(GameObject target)
    {
        List<EffectHandler> oldEffects = null;
        try
        {
            oldEffects = activeEffects[target];
        } catch (KeyNotFoundException)
        {
            return; // This object was not an applicable target for effects
        }
        foreach(EffectHandler effect in oldEffects)
        {
            effect.RemoveEffect();
        }
        // The key and its empty list stay, so later registrations on this target reuse them.
        oldEffects.Clear();
    }

    void Update()
    {
        foreach (List<EffectHandler> handlers in activeEffects.Values)
        {
            // Pruning runs before ticking, so a handler that finishes during this tick stays in
            // the list until the next frame.
            handlers.RemoveAll((buff) => buff.IsFinished);

            foreach (EffectHandler handler in handlers)
            {
                handler.Tick(Time.deltaTime);
            }
        }
    }
}
