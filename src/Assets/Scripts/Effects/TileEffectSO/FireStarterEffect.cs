/*
 * Asset settings for the fire effect handler: how many extra tiles catch fire and which tile type
 * starts a cluster fire. SlimeComboEnabled is static, so it is shared by every asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Fire Starter Effect", menuName = "Effects/Tile Effects/FireStarterEffect")]
[RegisterEffectHandler (typeof (FireStarterEffectHandler))]
public class FireStarterEffect : TileEffect
{
    [Header("Fire Mechanics")]
    public int additionalAffectedTiles = 1;
    public Tiles specialTile = Tiles.Slime;
    public static bool SlimeComboEnabled = false;
}
