/*
 * Runs an event in which a potato spawns on the ship with more health and explodes after a fuse.
 * The explosion damages whichever ship it is over and kills and flings nearby players. StartEvent
 * sets the fuse start and spawns the potato, and Update tracks which ship the potato is over. Once
 * the fuse has run and the potato is above a ship, Update calls StopEvent, which finds the potato
 * wherever it is held, removes it and applies the explosion. FindPotato and GetCurrentShip are
 * queried again and again because the potato can sit loose, on a table, in a cannon or with a
 * player.
 */
using UnityEngine;

public class HotPotato : RandomEvent
{
    [SerializeField]
    GameObject potatoPrefab;
    float startTime;
    float shipTime;
    int currentShip;
    public bool onShip;

    [SerializeField]
    float radius = 2, explosionForce = 50;
    [SerializeField, Range(0, 100)]
    float shipDamagePercentage = 30;
    [SerializeField]
    float minShipDamage = 75;
    [SerializeField]
    float timeTillExplosion = 15;
    [SerializeField]
    float timeTillExplosionByShip = 5;

    public void SpawnOnCurrentShip()
    {
        // Called from StartEvent right after startTime is set, this always adds one second to the
        // fuse there; any other call within half a second of the start does the same.
        if (Time.time - startTime < 0.5f)
		{
            startTime++;
        }

        if (currentShip == 0)
        {
            // Ship 0 gets the potato at x = -10 and any other ship at x = 10, both 10 units up.
            GameObject.Instantiate(potatoPrefab, new Vector3(-10, 10, 0), Quaternion.identity);
        }
        else
        {
           GameObject.Instantiate(potatoPrefab, new Vector3(10, 10, 0), Quaternion.identity);
		}
    }
    public override void StartEvent()
    {
        startTime = Time.time;
        ResetShipTime();
        eventActive = true;
        //Setting the starting ship based on the one with the highest health.
        if (InGameManager.Instance.ships[0].GetComponent<ShipHealth>().GetHealth() > InGameManager.Instance.ships[1].GetComponent<ShipHealth>().GetHealth())
        {
            currentShip = 0;
        }
        else if (InGameManager.Instance.ships[0].GetComponent<ShipHealth>().GetHealth() < InGameManager.Instance.ships[1].GetComponent<ShipHealth>().GetHealth())
        {
            currentShip = 1;
        }
        else
        {
            // On equal health, integer Random.Range(-1, 1) returns -1 or 0, and Mathf.Sign(0) is
            // 1, so -1 picks ship 0 and 0 picks ship 1, each about half the time.
            float sign = Mathf.Sign(Random.Range(-1, 1));
            if (sign < 0)
                currentShip = 0;
            else
                currentShip = 1;
        }
        SpawnOnCurrentShip();
        StartCoroutine(SetWaterColor());
    }

    public override void StopEvent()
    {
        eventActive = false;
        // eventActive is cleared first so that Update stops checking the fuse.
        Transform potato = FindPotato();

        // Store position before deleting the thing
        Vector3 explosionPosition = potato != null ? potato.position : Vector3.zero;
        
        if (potato != null)
        {
            // The branches clear whichever holder keeps the potato: a loose potato is destroyed, a
            // cannon is put on cooldown and emptied, a table is emptied, and a carrying player
            // drops the shown object.
            if (potato.transform.parent == null)
            {
                Destroy(potato.gameObject);
            }
            else if (potato.transform.GetComponent<CannonScript>() != null)
            {
                potato.GetComponent<CannonScript>().SetCooldown();
                potato.GetComponent<CannonScript>().ownedItem = null;
            }
            else if (potato.transform.parent.GetComponent<TableScript>() != null)
            {
                potato.transform.parent.GetComponent<TableScript>().ownedItem = null;
            }
            else if (potato.transform.parent.transform.parent.GetComponent<PlayerController>() != null)
            {
                PlayerController playerController = potato.transform.parent.transform.parent.GetComponent<PlayerController>();
                playerController.DestroyShownObject();
            }

            // The explosion happens only when a potato was found; otherwise only the water colour
            // is reset.
            var particles = ParticleSystemManager.GetInstance().MakeParticles(ParticleType.explosion, potato.transform, 5);
            SoundManager.Instance.PlaySoundAtPoint("BigBomb", explosionPosition, 1);

            // currentShip 2 means the potato is over no ship, so no ship is damaged.
            if (currentShip < 2)
            {
                ShipHealth shipHealth = InGameManager.Instance.ships[currentShip].GetComponent<ShipHealth>();
                // Damage is a flat minimum plus a share of the ship's remaining health: health 400
                // with 30 percent and minimum 75 deals 75 + 120 = 195.
                float damage = minShipDamage + (shipHealth.GetHealth() * shipDamagePercentage) / 100;
                shipHealth.ShipTakeDamage(damage);
            }

            int layerMask = 1 << LayerMask.NameToLayer("Player");
            Collider[] colliders = Physics.OverlapSphere(explosionPosition, radius, layerMask);

            for (int i = 0; i < colliders.Length; i++)
            {
                Vector3 dir = (colliders[i].transform.position - explosionPosition).normalized;
                float dist = Vector3.Distance(colliders[i].transform.position, explosionPosition);
                // Push strength falls linearly with distance: with radius 2, a player at distance
                // 0 gets the full 50 outward and 25 up, and a player at distance 1 gets half of
                // that.
                float mult = (radius - dist) / radius;

                colliders[i].GetComponent<Rigidbody>().velocity = (dir * explosionForce * mult) + new Vector3(0, explosionForce / 2 * mult, 0);
                // Every player in the radius is killed after the push is set.
                colliders[i].GetComponent<PlayerController>().KillPLayer();
            }

            layerMask = 1 << LayerMask.NameToLayer("ShipTile");
            colliders = Physics.OverlapSphere(explosionPosition, radius, layerMask);

            for (int i = 0; i < colliders.Length; i++)
            {
                ShipTile tileToEffect = colliders[i].GetComponent<ShipTile>();
                ShipTileManager shipTileManager = colliders[i].transform.parent.GetComponent<ShipTileManager>();
                if (shipTileManager != null)
                {
                    System.Collections.Generic.List<ShipTile> replacementTiles = new System.Collections.Generic.List<ShipTile>();

                    // Required to make one of the tiles not null when changed
                    replacementTiles.Add(tileToEffect);
                    
                    foreach (ShipTile tile in replacementTiles)
                    {
                        // Only targetable tiles in the radius become Broken.
                        if(tile.isTargetable)
                        {
                            shipTileManager.RefreshTile(tile.row, tile.column, Tiles.Broken);
                        }
                        
                    }
                }
            }
        }

        StartCoroutine(UnsetWaterColor());
    }

    public void ResetShipTime()
    {
        onShip = false;
    }

    Transform FindPotato()
    {
        //Find them
        Transform potatoGameobject = null;
        // A potato counts only while it has an Interactable, and when several match, the last one
        // found wins.
        BlinkHotPotatoe[] potatoes = GameObject.FindObjectsOfType<BlinkHotPotatoe>();

        Transform hotPotatoObject = null;
        for (int i = 0; i < potatoes.Length; i++)
        {
            if (potatoes[i].GetComponent<Interactable>())
            {
                hotPotatoObject = potatoes[i].transform;
            }
        }
        if (hotPotatoObject)
        {
            potatoGameobject = hotPotatoObject;
        }
        else
        {
            // With no free potato, a cannon holding the item named HotPotatoItem takes its place
            // and the cannon's transform is returned; null means no potato was found.
            CannonScript[] cannons = GameObject.FindObjectsOfType<CannonScript>();
            for (int i = 0; i < cannons.Length; i++)
            {
                if (cannons[i].ownedItem != null && cannons[i].ownedItem.itemName == "HotPotatoItem")
                {
                    potatoGameobject = cannons[i].transform;
                }
            }
        }

        return potatoGameobject;
    }

    int GetCurrentShip()
    {
        RaycastHit rayResult;

        int layerMask = 1 << LayerMask.NameToLayer("Floor");
        // A downward ray of up to 100 units against the Floor layer finds the ship under the
        // potato.
        if (FindPotato() != null && Physics.Raycast(FindPotato().position, new Vector3(0, -1, 0), out rayResult, 100.0f, layerMask))
        {
            return rayResult.transform.root.GetComponent<FloatShip>().idShip;
        }

        // 2 signals that no ship was found: the potato is missing or is not above a floor.
        return 2;
    }

    public float GetPotatoBlinkRate()
    {
        // Gives the fraction of the fuse used: 0 at the start, 1 at timeTillExplosion, and above 1
        // while the explosion waits for the potato to be over a ship.
        return ((Time.time - startTime) / timeTillExplosion);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (eventActive)
        {
			// The ship is recorded once, on the first frame the potato is over one.
			if (!onShip && GetCurrentShip() != 2)
            {
				currentShip = GetCurrentShip();
                onShip = true;
            }

            if (Time.time - startTime >= timeTillExplosion)
            {
                currentShip = GetCurrentShip();
                // If the fuse runs out while the potato is off every ship, the explosion waits
                // until it is over one.
                if (currentShip != 2)
                {
                    StopEvent();
                }
            }
        }

        // N starts and B stops the event whatever its current state.
        if (Input.GetKeyDown(KeyCode.N))
		{
            StartEvent();
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            StopEvent();
        }
    }
}    
