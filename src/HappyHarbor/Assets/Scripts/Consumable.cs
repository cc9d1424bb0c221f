/*
 * Item asset, made from the Items/Consumable menu, that also holds an Effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Consumable", menuName = "Items/Consumable")]
public class Consumable : Item
{
    public Effect effect;
}
