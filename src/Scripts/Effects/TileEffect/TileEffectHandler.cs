/*
 * Applies a tile effect to one ship tile in three steps. ApplyDamage hurts the ship that owns the
 * tile and, when the effect turns tiles Broken, respawns players standing on it. ReplaceTiles then
 * rewrites the hit tile, and possibly its neighbours, through the ship's tile manager. Particles
 * play last. All three steps read the TileEffect settings and the target tile resolved in the
 * constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileEffectHandler : EffectHandler
{
    TileEffect effect;
    protected SoundManager soundManager;
        protected ParticleSystemManager psManager;
    protected ShipTile targetTile;

    public TileEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        // The cast gives null when the effect is not a TileEffect, and every later step reads its
        // fields.
        effect = e as TileEffect;
        targetTile = target.GetComponent<ShipTile>();
        // A missing tile is only logged, and construction still finishes.
        if (targetTile == null)
            Debug.Log("TileEffect failed to find ShipTile component in target");
        soundManager = SoundManager.Instance;
        psManager = ParticleSystemManager.GetInstance();
    }

    protected override void OnApplyEffect()
    {
        ApplyDamage(targetTile);
        ReplaceTiles(targetTile);
        // Particles spawn at the target's position shifted by the effect's offset, after the tile
        // has been damaged and replaced.
        psManager.MakeParticles (effect.effectParticles, Target.transform.position + effect.tileParticleEffectOffset, effect.particleRotation, effect.particlesDuration);
    }

    protected virtual void ApplyDamage(ShipTile targetTile)
    {
        if (effect.damage > 0)
        {
            // Get the ship object
            ShipHealth shipHealth = targetTile.transform.root.GetComponent<ShipHealth>();
            if (shipHealth == null)
                Debug.Log("TileEffect failed to find shipHealth component");
            else
            {
                // The reduction is a percentage of the raw damage: damage 20 with
                // damageReductionPercent 25 gives 20 - 20*25/100 = 15.
                float damage = effect.damage - effect.damage * targetTile.damageReductionPercent / 100f;

                shipHealth.ShipTakeDamage(damage);
                // The score receives the reduced amount, the same value the ship lost.
                shipHealth.AddDamageScore(damage);
            }
        }
        // if the tile is turning to broken, check if there's a player over that tile and KILL THEM
        if (effect.tileType == Tiles.Broken && GameManager.Instance.currentGS != GameManager.GameState.tutorialscene)
        {
            // Check for players with Physic.OverlapSphere
            // Kill them and find the other player
            Collider[] colliders = Physics.OverlapSphere(targetTile.transform.position, ShipTile.tileLength, LayerMask.GetMask("Player"));
            // Each player collider within one tile length of the tile's centre is handled, and
            // this check runs even when the effect deals no damage.
            foreach (var collider in colliders)
            {
                PlayerController pcont = collider.gameObject.GetComponent<PlayerController>();

                if (pcont != null)
                {
                    pcont.FindTheOtherPlayerAndChange();
                    // The respawn is passed playerNumber minus one, so player 1 is passed as 0.
                    SpawnCharacters.Instance.SpawnPlayer(pcont.playerNumber - 1, true, 5);
                }
            }
        }
    }

    protected virtual void ReplaceTiles (ShipTile targetTile)
    {
        // Effects whose tileType is Default change no tiles.
        if(effect.tileType != Tiles.Default){
            // The manager is looked up on the tile's direct parent; without it only a log message
            // results.
            ShipTileManager shipTileManager = targetTile.transform.parent.GetComponent<ShipTileManager>();
            if (shipTileManager != null)
            {
                List<ShipTile> replacementTiles;
                if(effect.aoe != AreaTypes.NONE){
                    // With an area set, every tile the manager returns for that area is refreshed,
                    // followed by the target itself.
                    replacementTiles = shipTileManager.GetAreaOfEffect (targetTile.row, targetTile.column, effect.canRepair, effect.aoe);
                }
                else if(targetTile.tileType == Tiles.Barrel || targetTile.tileType == Tiles.BarrelBroken){
                    //Gets one random tile in a cross shaped AOE
                    List<ShipTile> affectedByAOE = shipTileManager.GetAreaOfEffect(targetTile.row, targetTile.column, effect.canRepair, AreaTypes.Cross);
                    // The loop walks the unchanged original while removing from the copy; only
                    // intact Barrel tiles are dropped, so BarrelBroken tiles stay candidates.
                    List<ShipTile> nonBarrels = new List<ShipTile>(affectedByAOE);
                    for(int i=0; i<affectedByAOE.Count; i++){
                        if(affectedByAOE[i].tileType == Tiles.Barrel){
                            nonBarrels.Remove(affectedByAOE[i]);
                        }
                    }

                    if(nonBarrels.Count == 0){
                        // When every tile in the cross is a barrel, nothing changes.
                        return;
                    }

                    int randomBarrelDetonation = Random.Range(0, nonBarrels.Count);
                    // A hit barrel does not change itself: the randomly chosen neighbour becomes
                    // the one tile refreshed, and the empty replacement list keeps it to that one.
                    // Only the local parameter is reassigned.
                    targetTile = nonBarrels[randomBarrelDetonation];
                    replacementTiles = new List<ShipTile>();
                }
                else
                    replacementTiles = new List<ShipTile>();
                    
                    foreach (ShipTile tile in replacementTiles)
                    {
                        shipTileManager.RefreshTile(tile.row, tile.column, effect.tileType);
                    }
                    // The target is refreshed after any area tiles.
                    shipTileManager.RefreshTile(targetTile.row, targetTile.column, effect.tileType);
            }
            else
            {
                Debug.Log("TileEffect failed to find shipTileManager in target hierarchy.");
            }
        }
    }
}
