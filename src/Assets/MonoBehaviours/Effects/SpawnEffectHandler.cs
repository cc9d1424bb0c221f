/*
 * Handles a spawn effect on a ship tile: it can damage the tile's ship, lessened by the tile's
 * damage reduction, then spawns a prop above the tile that is destroyed once the effect's duration
 * passes.
 */
using UnityEngine;

public class SpawnEffectHandler : EffectHandler
{
    private SpawnEffect effect;

    public SpawnEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as SpawnEffect;
    }

    protected override void OnApplyEffect()
    {
        ShipTile tile = Target.GetComponent<ShipTile>();
        if (effect.damage > 0)
        {
            ShipHealth shipHealth = tile.transform.root.GetComponent<ShipHealth>();
            if (shipHealth == null)
            {
                Debug.Log("TileEffect failed to find shipHealth component");
            }
            else
            {
                // For example, damage 20 with 25 percent reduction gives 20 - 5 = 15.
                float damageToTake =
                    effect.damage - effect.damage * tile.damageReductionPercent / 100f; ;
                shipHealth.ShipTakeDamage(damageToTake);
                shipHealth.AddDamageScore(damageToTake);
            }
        }

        GameObject spawnedObj = GameObject.Instantiate(
            effect.propToSpawn,
            Target.transform.position + Vector3.up,
            Target.transform.rotation
        );
        GameObject.Destroy(spawnedObj, effect.duration);
        // Parenting to the ship root makes the prop move with the ship.
        spawnedObj.transform.parent = Target.transform.root;
    }

    /// <summary>
    /// Each refresh repeats the whole apply, so damage and a new prop happen again.
    /// </summary>
    protected override void OnEffectRefresh()
    {
        OnApplyEffect();
    }
}
