/*
 * Flies toward a target set by SetTarget, spinning about a horizontal axis across its path, and
 * acts on its first collision. Hitting another projectile freezes both in place instead.
 * Otherwise, if a target was set, it pushes players near the target outward and upward and applies
 * its effect through an EffectHandler. Ordinary projectiles are then destroyed, while one on the
 * HotPotato layer survives and may reset the potato's ship timer. Falling below y = -4 plays a
 * splash and destroys it, and a hot potato is respawned on the current ship.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Degrees per second fed to Rotate, scaled by deltaTime.
    /// </summary>
    private float rotationSpeed = 200f;
    private TargetData target;
    private Effect effect;
    private Vector3 rotationAxis;

    /// <summary>
    /// Cleared on the first targeted hit, so knockback and the effect happen at most once even for
    /// a hot potato that is not destroyed.
    /// </summary>
    private bool isFirstCollision = true;
    [SerializeField] private float vibrationPower = 5f;
    [SerializeField] private float vibrationTime = 1f;
    [SerializeField] private float knockbackForce = 13f;

    private void Update()
    {
        if(transform.position.y < -4)
        {
            // Integer Random.Range excludes the upper bound, so this picks "WaterHit0" or
            // "WaterHit1".
            SoundManager.Instance.PlaySoundAtPoint("WaterHit" + Random.Range(0,2), transform.position, 1);
            if(gameObject.layer == LayerMask.NameToLayer("HotPotato"))
            {
                FindObjectOfType<HotPotato>().SpawnOnCurrentShip();
            }
            Destroy(gameObject);
        }

        // All projectiles spin, except the hot potato since it'll rotate weirdly
        if(gameObject.layer != LayerMask.NameToLayer("HotPotato"))
        {
            transform.Rotate(rotationAxis, rotationSpeed * Time.deltaTime);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Check if the colliding object is another projectile
        if (collision.collider.gameObject.GetComponent<Projectile>() != null)
        {
            // Turning off both colliders stops the pair from colliding again, and zeroing both
            // velocities plus matching heights leaves them stuck together in midair.
            GetComponent<Collider>().enabled = false;
            collision.collider.enabled = false;
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            transform.position = new Vector3(transform.position.x, collision.transform.position.y, transform.position.z);
            collision.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
            return;
        }

        // Target stays null unless SetTarget was called, and then neither knockback nor the effect
        // happens.
        if(isFirstCollision && target != null)
        {
            isFirstCollision = false;

            // Knock back players around the impact point
            int layerMask = 1 << LayerMask.NameToLayer("Player");
            // Half a tile's diagonal, the circle through a square tile's corners; a tileLength of
            // 2 gives about 1.41.
            float radius = ShipTile.tileLength * Mathf.Sqrt(2) / 2;

            // Measured from the target's position rather than the contact point.
            Vector3 center = target.GetPosition();

            Collider[] hitColliders = Physics.OverlapSphere(center, radius, layerMask);
            foreach (Collider collider in hitColliders)
            {
                Rigidbody playerRB = collider.gameObject.GetComponent<Rigidbody>();
                Vector3 dir = (collider.transform.position - center).normalized;
                // Flattened after normalizing, so a player above or below center is pushed out
                // more weakly. The lift is always knockForce/2, 6.5 with the default 13.
                dir.y = 0f;
                float knockForce = knockbackForce;
                // Replaces the player's velocity rather than adding to it, and throws if a
                // Player-layer collider has no Rigidbody.
                playerRB.velocity = dir * knockForce + new Vector3(0f, knockForce/2f, 0f);
            }

            EffectHandler handler = EffectHandlerFactory.Instance.GetHandler(effect, target.GetObject());
            handler.ApplyEffect();
        }

        //If the projectile is the hotpotato, we don't want it to destroy itself

        //Destroy projectile on collision
        if(gameObject.layer != LayerMask.NameToLayer("HotPotato"))
        {
                Destroy(gameObject);
        }
        //HOT POTATO CODE//
        else
        {
            //do not reset the timer if it is the cannon that collide against it
            if(collision.gameObject.layer != LayerMask.NameToLayer("Plug") && collision.gameObject.layer != LayerMask.NameToLayer("Cannon"))
            {
                if(!FindObjectOfType<HotPotato>().onShip)
                {
                    FindObjectOfType<HotPotato>().ResetShipTime();
                }
            }
        }
    }

    /// <summary>
    /// Tiles are stored by row and column with their manager, so later lookups fetch whatever tile
    /// then occupies that slot.
    /// </summary>
    public void SetTarget(GameObject target) 
    {
        ShipTile ShipTileTarget = target.GetComponent<ShipTile>();
        if (ShipTileTarget == null)
        {
            // Not a tile, won't get destroyed in a tile
            this.target = new TargetData(target);
        }
        else
        {
            // Is a tile
            ShipTileManager shipTileManager = ShipTileTarget.transform.root.GetComponentInChildren<ShipTileManager>();
            if(shipTileManager == null)
            {
                // Only logged; the tile TargetData is still built with a null manager.
                Debug.Log("Projectile failed to find ShipTileManager in target");
            }
            this.target = new TargetData(ShipTileTarget.row, ShipTileTarget.column, shipTileManager);
        }
        // The parameter here is the GameObject, not the field. Negating the cross product with up
        // gives an axis that makes the spin roll forward toward the target.
        rotationAxis = -Vector3.Cross(target.transform.position - transform.position, Vector3.up).normalized;
    }

    public void SetEffect(Effect effect) 
    {
        this.effect = effect;
    }

    public Effect GetEffect()
    {
        return effect;
    }
}
