using System.Linq;
using UnityEngine;

public class RadialEffectHandler : EffectHandler
{
    private RadialEffect effect;

    public RadialEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as RadialEffect;
    }

    protected override void OnApplyEffect()
    {
        ShipTile tile = Target.GetComponent<ShipTile>();
        // Without a ShipTile there is no damage, no particles and no spread to players.
        if (tile == null)
        {
            Debug.Log("TileEffect failed to find ShipTile component in target");
            return;
        }
        ApplyDamage(tile);
        ParticleSystemManager.GetInstance().MakeParticles(effect.effectParticles,
            tile.transform.position + new Vector3(0, .2f, 0), 
            Quaternion.Euler(-90,0,0), 
            effect.particlesDuration);

        // OverlapSphere takes a bit mask, so the layer index is shifted into its bit.
        int layerMask = 1 << LayerMask.NameToLayer("Player");
        // Collect the player colliders within a sphere around the target tile
        Collider[] hitColliders = Physics.OverlapSphere(tile.transform.position + new Vector3(0, .2f, 0), effect.radius, layerMask);

        // Find the players within the sphere around the tile, and place them in the PlayerController[]
        PlayerController[] closeByPlayers = hitColliders.Select(c => c.gameObject.GetComponent<PlayerController>()).ToArray();

        // Each hit collider gets its own handler, so a player with several colliders in range
        // receives the inner effect once per collider.
        foreach (PlayerController player in closeByPlayers)
        {
            // Create a new effect handler of the effect that is contained in this Radial Effect
            var effectHandler = EffectHandlerFactory.Instance.GetHandler(effect.effect, player.gameObject);
            effectHandler.ApplyEffect();
        }
    }
    
    private void ApplyDamage(ShipTile targetTile)
    {
        // Zero or negative damage skips the health lookup.
        if (effect.damage > 0)
        {
            ShipHealth shipHealth = targetTile.transform.root.GetComponent<ShipHealth>();
            if (shipHealth == null)
            {
                Debug.Log("TileEffect failed to find shipHealth component");
            }
            else
            {
                // Reduction is a percentage: 50 damage with 20 percent reduction gives 40. Health
                // and score get the same value.
                float damageToTake =
                    effect.damage - effect.damage * targetTile.damageReductionPercent / 100f; ;
                shipHealth.ShipTakeDamage(damageToTake);
                shipHealth.AddDamageScore(damageToTake);
            }
        }
    }
}
