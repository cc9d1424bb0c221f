/*
 * Data for a timed effect that inverts the player's movement. It holds a list of axis modifier
 * variations to pick from and how many evenly spaced re-picks to spread over the duration.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MovementModifier
{
    [SerializeField]
    public float xAxisModifier;
    [SerializeField]
    public float zAxisModifier;
    [SerializeField]
    public float randomForceAdded;
}

[CreateAssetMenu(fileName = "New Movement Inverting effect", menuName = "Effects/Player Effects/MovementInvertingEffect")]
[RegisterEffectHandler(typeof(MovementInvertingEffectHandler))]
public class MovementInvertingEffect : MovementEffect
{
    /// <summary>
    /// A variation is only picked, and the pick counter only advances, when this list has at least
    /// one entry.
    /// </summary>
    public List<MovementModifier> alterationVariations;
    [Header("Movement Inverting")]
    public int effectRefreshCount = 3;
}
