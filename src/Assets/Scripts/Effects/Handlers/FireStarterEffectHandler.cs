/*
 * Applies a fire effect to a ship tile: it damages the hit tile, then turns it and some random
 * neighbours into the effect's tile type through the ShipTileManager on the tile's parent. A hit
 * on a barrel first moves the fire's center to a random non-barrel tile in its cross area. Barrels
 * are never picked as spread targets. When the slime combo is on, a spread tile matching the
 * special type carries the fire to its whole cluster. Particles play at the target's position at
 * the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireStarterEffectHandler : TileEffectHandler
{
    FireStarterEffect effect;

    public FireStarterEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        // Null if the asset is not a FireStarterEffect.
        effect = e as FireStarterEffect;
    }

    protected override void OnApplyEffect()
    {
        ApplyDamage(targetTile);
        if (targetTile.isRepairable || targetTile.isTargetable)       // Only do effect if target is damageable
        {
            ShipTileManager shipTileManager = targetTile.transform.parent.GetComponent<ShipTileManager>();
            if (shipTileManager != null)
            {
                List<ShipTile> nonBarrels;


                // A barrel hit picks its center from the non-barrel tiles of the cross area around
                // it, using the same barrel filter as the main spread below.
                if(targetTile.tileType == Tiles.Barrel && targetTile.tileType != Tiles.BarrelBroken){
                    //Gets one random tile in a cross shaped AOE
                    List<ShipTile> affectedByBarrel = shipTileManager.GetAreaOfEffect(targetTile.row, targetTile.column, effect.canRepair, AreaTypes.Cross);
                    nonBarrels = new List<ShipTile>(affectedByBarrel);
                    for(int i=0; i<affectedByBarrel.Count; i++){
                        if(affectedByBarrel[i].tileType == Tiles.Barrel){
                            nonBarrels.Remove(affectedByBarrel[i]);
                        }
                    }

                    if(nonBarrels.Count == 0){
                        //Make no fire when all four tiles around explosive barrel are explosive barrels
                        psManager.MakeParticles(effect.effectParticles, targetTile.transform, effect.particlesDuration);
                        // Returning here skips the tile changes and the particles at the end, so
                        // only the barrel particles play.
                        return;
                    }

                    //Releases another random fire if a barrel has detonated
                    int randomBarrelDetonation = Random.Range(0, nonBarrels.Count);
                    // The tile assigned here is the one the main spread and the final refresh
                    // below use, not the barrel that was hit.
                    targetTile = nonBarrels[randomBarrelDetonation];
                }

                //Main logic
                List<ShipTile> affectedByAOE_Firestarter = shipTileManager.GetAreaOfEffect(targetTile.row, targetTile.column, effect.canRepair, AreaTypes.Cross);
                nonBarrels = new List<ShipTile>(affectedByAOE_Firestarter);
                for(int i=0; i<affectedByAOE_Firestarter.Count; i++){      //There it is, the nonbarrel list that excludes barrels from explosion
                    if(affectedByAOE_Firestarter[i].tileType == Tiles.Barrel){
                        nonBarrels.Remove(affectedByAOE_Firestarter[i]);
                    }
                }
                // Each pick is removed from the list, so no tile is picked twice. With 3
                // candidates and additionalAffectedTiles 5, 3 tiles catch fire and 2 passes are
                // skipped.
                for (int i = 0; i < effect.additionalAffectedTiles; i++)
                {
                    if(nonBarrels.Count == 0){
                        continue;
                    }
                    int tileIndex = Random.Range(0, nonBarrels.Count);
                    ShipTile additionalTile = nonBarrels[tileIndex];
                    nonBarrels.RemoveAt(tileIndex);


                    if (additionalTile.tileType == effect.specialTile && FireStarterEffect.SlimeComboEnabled == true)   // Has fire tile hit the special tile?
                    {
                        // Handle cluster fire
                        List<ShipTile> clusterTiles = shipTileManager.GetCluster(additionalTile.row, additionalTile.column, additionalTile.tileType);
                        // This tile and the center are left out of the cluster because each is
                        // refreshed on its own later.
                        clusterTiles.Remove(additionalTile);                // Don't include myself in cluster fire
                        if (clusterTiles.Contains(targetTile))
                        {
                            clusterTiles.Remove(targetTile);
                        }

                        foreach (ShipTile tile in clusterTiles)
                        {
                            shipTileManager.RefreshTile(tile.row, tile.column, effect.tileType);
                        }
                    }
                    shipTileManager.RefreshTile(additionalTile.row, additionalTile.column, effect.tileType);
                }
                // The center tile is changed last, after its spread tiles.
                shipTileManager.RefreshTile(targetTile.row, targetTile.column, effect.tileType);
            }
            else
            {
                Debug.Log("TileEffect failed to find shipTileManager in target hierarchy.");
            }
        }
        psManager.MakeParticles(effect.effectParticles, Target.transform.position + effect.tileParticleEffectOffset, effect.particleRotation, effect.particlesDuration);
    }

}
