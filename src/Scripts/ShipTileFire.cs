/*
 * Makes a burning ship tile that drains its ship's ShipHealth at damageTick per second. Unless it
 * is friendly fire, it also adds that amount to the damage score. Players standing in its trigger
 * take damage at the same rate. With oldSystem set, a countdown spreads the fire through
 * meltdownTile every timeUntilMeltdown seconds. The tile registers with a parent ShipFireManager
 * on Start and unregisters when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipTileFire : ShipTile
{
    [Header("Fire tile proprieties")]
    [SerializeField] private float damageTick = 5;
    [SerializeField] private float timeUntilMeltdown = 15;
    [SerializeField] private AreaTypes spreadAoe = AreaTypes.CrossRandom;

    [SerializeField] private float countDown;
    [SerializeField] private bool affectsRepairables;
    [SerializeField] public bool isFriendlyFire;
    [Header("Debug info")]
    public int patchIndex;
    [SerializeField] private bool oldSystem;

    private void Update()
    {
        ShipHealth topParent = transform.root.GetComponent<ShipHealth>();
        // Scaled by deltaTime, so damageTick is damage per second, e.g. 5 per second.
        topParent.ShipTakeDamage(damageTick * Time.deltaTime);
        if (!isFriendlyFire)
        {
            topParent.AddDamageScore(damageTick * Time.deltaTime);
        }

        // For extinguisher broken button mash 4.0
        if (oldSystem)
        {
            countDown += Time.deltaTime;
            if (countDown > timeUntilMeltdown)
            {
                // Resetting the countdown makes the fire spread again every timeUntilMeltdown
                // seconds, rather than only once.
                countDown = 0;
                meltdownTile();
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            other.gameObject.GetComponent<PlayerController>().DamageSelf(damageTick * Time.deltaTime);
        }
    }

    public void meltdownTile()
    {
        ShipTileManager shipManager = GetComponentInParent<ShipTileManager>();
        // Only the first tile of the returned area is used. An empty area stops the spread.
        List<ShipTile> area = shipManager.GetAreaOfEffect(row, column, affectsRepairables, spreadAoe);
        if (area.Count == 0)
        {
            Debug.Log("Tile at row: " + row + ", column: " + column + "failed to find any available neighbours");
            return;
        }
        var targetTile = area[0];
        var slimeTile = targetTile as ShipTileSlime;
        // With the slime combo on, the whole connected slime cluster turns into this tile's type.
        // Each new fire inherits isFriendlyFire and patchIndex, so it scores and groups like its
        // source.
        if (slimeTile != null && FireStarterEffect.SlimeComboEnabled == true)
        {
            var slimesToSwitch = shipManager.GetCluster(targetTile.row, targetTile.column, Tiles.Slime);
            foreach (var slime in slimesToSwitch)
            {
                var sRow = slime.row;
                var sColumn = slime.column;
                shipManager.RefreshTile(sRow, sColumn, tileType);

                var newFireTile = (shipManager.GetTile(sRow, sColumn)) as ShipTileFire;
                newFireTile.isFriendlyFire = isFriendlyFire;
                newFireTile.patchIndex = patchIndex;
            }
        }
        else
        {
            var tileRow = targetTile.row;
            var tileColumn = targetTile.column;
            shipManager.RefreshTile(targetTile.row, targetTile.column, tileType);

            var fireTile = (shipManager.GetTile(tileRow, tileColumn)) as ShipTileFire;
            // The flags are copied only when the refreshed tile is actually a ShipTileFire.
            if (fireTile)
            {
                fireTile.isFriendlyFire = isFriendlyFire;
                fireTile.patchIndex = patchIndex;
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        var fireManager = GetComponentInParent<ShipFireManager>();
        if (fireManager != null)
        {
            fireManager.AddTile(this);
        }
    }

    private void OnDestroy()
    {
        var fireManager = GetComponentInParent<ShipFireManager>();
        if (fireManager != null)
        {
            fireManager.RemoveTile(this);
        }
    }
}
