using System.Collections.Generic;
using UnityEngine;

public class ProjectileDeliverySystem : MonoBehaviour
{
    [SerializeField] private float fireAngle = 60f;
    [SerializeField] private float raycastLength = 50f;
    [SerializeField] private float particlesDuration = 2f;
    public Transform projectileSpawnPoint;
    public SoundManager soundManager;
    private float phonyShooting = 5000f;

    public void Start()
    {
        soundManager = SoundManager.Instance;
    }

    // Delivers the given ammo to the one inside some raycast
    public void Deliver(DeliverableItem ammo)
    {
        Projectile projectile;
        Transform target;
        if (ammo.name == "PlugShot")
        {
            target = SeekCannon();
        }
        else
        {
            target = SeekTarget();
        }

        ParticleSystemManager.GetInstance().MakeParticles(ParticleType.cannonShoot, projectileSpawnPoint.transform, particlesDuration);
        if (soundManager)
        {
            if (gameObject.GetComponent<CannonScript>().fuse != null)
            {
                soundManager.StopSoundAtAudioSource(gameObject.GetComponent<CannonScript>().fuse, 0);
            }
           
            soundManager.PlaySoundAtGameObject("Cannon" + Random.Range(1, 3), gameObject, false, 1);
        }
        projectile = Instantiate(ammo.projectile, projectileSpawnPoint.position, Quaternion.identity);

        // Won't fall into any of the targets in the world
        if (target == null)
        {
            // Projectile goes extremely straight forward
            projectile.GetComponent<Rigidbody>().AddForce(transform.forward * phonyShooting + Vector3.up * phonyShooting / 10);
            Destroy(projectile.gameObject, 1f);
            return;
        }

        // On hit, affect the target in the way that its ammo is set to
        projectile.SetEffect(ammo.effect);

        Vector3 projectileVelocity = ComputeVelocity(target.position);
        if (float.IsNaN(projectileVelocity.x))
        {
            return;
        }
        projectile.SetTarget(target.gameObject);

        if (ammo.name == "PlugShot")
        {
            projectile.GetComponent<Rigidbody>().AddForce(transform.forward * phonyShooting * (1 / 2.0f) + Vector3.up * phonyShooting / 10);
        }
        else
        {
            // Apply the velocity to the projectile
            projectile.GetComponent<Rigidbody>().velocity = projectileVelocity;
        }
    }

    public void Deliver(DeliverableItem ammo, Transform target)
    {
        if(ammo.name == "HotPotatoItem")
        {
            FindObjectOfType<HotPotato>().onShip = false;
        }
        ParticleSystemManager.GetInstance().MakeParticles(ParticleType.cannonShoot, projectileSpawnPoint.transform, particlesDuration);
        if (soundManager)
        {
            if (gameObject.GetComponent<CannonScript>().fuse != null)
            {
                soundManager.StopSoundAtAudioSource(gameObject.GetComponent<CannonScript>().fuse, 0);
            }
            soundManager.PlaySoundAtGameObject("Cannon" + Random.Range(1, 3), gameObject, false, 1);
        }
        Projectile projectile = Instantiate(ammo.projectile, projectileSpawnPoint.position, Quaternion.identity);

        // Won't fall into any of the targets in the world
        if (target == null)
        {
            // Projectile goes extremely straight forward
            projectile.GetComponent<Rigidbody>().AddForce(transform.forward * phonyShooting + Vector3.up * phonyShooting / 10);
            Destroy(projectile.gameObject, 1f);
            return;
        }

        // On hit, affect the target in the way that its ammo is set to
        projectile.SetEffect(ammo.effect);

        Vector3 projectileVelocity = ComputeVelocity(target.position);
        if (float.IsNaN(projectileVelocity.x))
        {
            return;
        }
        projectile.SetTarget(target.gameObject);

        // Apply the velocity to the projectile
        projectile.GetComponent<Rigidbody>().velocity = projectileVelocity;
    }

    public void Deliver(DeliverableItem ammo, Vector3 target)
    {
        ParticleSystemManager.GetInstance().MakeParticles(ParticleType.cannonShoot, projectileSpawnPoint.transform, particlesDuration);
        if (soundManager)
        {
            if (gameObject.GetComponent<CannonScript>().fuse != null)
            {
                soundManager.StopSoundAtAudioSource(gameObject.GetComponent<CannonScript>().fuse, 0);
            }
            soundManager.PlaySoundAtGameObject("Cannon" + Random.Range(1, 3), gameObject, false, 1);
        }
        Projectile projectile = Instantiate(ammo.projectile, projectileSpawnPoint.position, Quaternion.identity);

        // On hit, affect the target in the way that its ammo is set to
        projectile.SetEffect(ammo.effect);

        Vector3 projectileVelocity = ComputeVelocity(target);
        if (float.IsNaN(projectileVelocity.x))
        {
            return;
        }
        projectile.GetComponent<Rigidbody>().velocity = projectileVelocity;
    }

    private Transform SeekCannon()
    {
        Transform target = null;
        RaycastHit hit;

        Vector3 origin = projectileSpawnPoint.position;
        int layerMask = 1 << LayerMask.NameToLayer("Cannon");

        // Attempts to search for a Cannon layer on the way forward
        if (Physics.Raycast(origin, transform.forward, out hit, raycastLength, layerMask, QueryTriggerInteraction.Collide))
        {
            target = hit.transform;
        }
        else
        {
            Debug.Log("Cannon failed to detect Cannon");
        }

        return target;
    }

    private Transform SeekMegalodon()
    {
        Transform target = null;
        RaycastHit hit;

        Vector3 origin = projectileSpawnPoint.position;
        int layerMask = 1 << LayerMask.NameToLayer("Megalodon");

        // Attempts to search for a Megalodon layer on the way forward
        if (Physics.Raycast(origin, transform.forward, out hit, raycastLength, layerMask, QueryTriggerInteraction.Collide))
        {

            target = hit.transform;
        }
        else
        {
            Debug.Log("Cannon failed to detect Megalodon");
        }

        return target;
    }

    private Transform SeekTarget()
    {
        Transform target = null;
        RaycastHit hit;

        Vector3 origin = projectileSpawnPoint.position;
        int layerMask = 1 << LayerMask.NameToLayer("TileRowHitbox");

        // Attempts to search for a tile hitbox on the way forward
        if (Physics.Raycast(origin, transform.forward, out hit, raycastLength, layerMask, QueryTriggerInteraction.Collide))
        {
            // Checks if the tile row has repairable tiles or not
            bool targetRepairable = false;
            TileRowDetector tileRowDetector = hit.collider.gameObject.GetComponent<TileRowDetector>();
            List<ShipTile> tileList = tileRowDetector.GetTileList(targetRepairable);

            // Now that it knows whether to target repairable tiles or not,
            // Gets a List of those tiles present in the certain row hit by the raycast
            if (tileList.Count == 0)
            {
                Debug.Log("ProjectileDeliverySystem found 0 targetable tiles in row");
                tileList = tileRowDetector.GetTileList(!targetRepairable);
            }

            // Obtains a Tile from the list by random, then sets the target
            int randomIndex = Random.Range(0, tileList.Count);
            target = tileList[randomIndex].transform;
        }
        else
        {
            Debug.Log("Cannon failed to detect TileRowHitbox");
        }

        return target;
    }

    // Computes projectile velocity based on the trigonometry formula
    // https://forum.unity.com/threads/how-to-make-a-projectile-follow-a-specific-path.1365220/
    private Vector3 ComputeVelocity(Vector3 targetPosition)
    {
        Vector3 toTarget = (targetPosition - projectileSpawnPoint.position);

        float height = toTarget.y;
        toTarget.y = 0;

        float xzDistance = toTarget.magnitude;
        float angleInRadians = fireAngle * Mathf.Deg2Rad;
        toTarget.y = xzDistance * Mathf.Tan(angleInRadians);
        xzDistance += height / Mathf.Tan(angleInRadians);

        float initSpeed = Mathf.Sqrt(xzDistance * Physics.gravity.magnitude / Mathf.Sin(2 * angleInRadians));

        return initSpeed * toTarget.normalized;
    }

    // Used for debug
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        // User's raycast
        Vector3 userDirection = transform.forward * raycastLength;
        Gizmos.DrawRay(projectileSpawnPoint.position, userDirection);
    }
}
