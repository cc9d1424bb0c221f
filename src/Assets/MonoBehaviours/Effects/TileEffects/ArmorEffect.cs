/*
 * Marked obsolete. It adds a reinforced tile and a repair flag to TileEffect and is handled by
 * TileEffectHandler.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Consumable", menuName = "Effects/Tile Effects/ArmorEffect")]
[RegisterEffectHandler(typeof(TileEffectHandler))]
[System.Obsolete("This effect has been replaced by TileEffect")]
public class ArmorEffect : TileEffect
{
    public Tiles reinforcedTile;
    public bool canRepairTiles;
}
