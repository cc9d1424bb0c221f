/*
 * Each Describe overload turns one match object into a short line of space-separated key=value
 * words, or null when there is nothing to tell. Several read private fields: the deck's static
 * layout through reflection, the others by field name through B.Get.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using B = HappyHarbor.Build;

namespace HappyHarbor
{
    /// <summary>What `show` tells of the match's objects: tiles, rows, pirates, stations, items, rolling barrels, particles.</summary>
    public static partial class MatchScene
    {
        static string Describe(ShipTileManager deck)
        {
            // A negative currentLayout returns null instead of indexing LayoutFiles; 1 gives
            // "layout=Layout2.txt".
            int layout = (int)typeof(ShipTileManager).GetField("currentLayout", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return layout < 0 ? null : "layout=" + LayoutFiles[layout];
        }

        static string Describe(ShipTile tile) { return "tile=" + tile.tileType + " row=" + tile.row + " column=" + tile.column; }

        static string Describe(TileRowDetector row) { return "row=" + row.tileRow; }

        static string Describe(PlayerController p)
        {
            string s = "player=" + p.playerNumber + " team=" + p.playerTeam + " hp=" + Show.F(p.hitPoints)
                + " health=" + Show.C(B.Get<MeshRenderer>(p, "playerRenderer").sharedMaterials[1].color);
            if (p.heldObj != null) s += " holds=" + p.heldObj.itemName;
            // isInactive wins, so cannot-move shows only for an active pirate.
            if (p.isInactive) s += " inactive";
            else if (!p.canMove) s += " cannot-move";
            // Effects are added only when the list is non-empty, lowercased and joined by commas.
            if (p.StatusEffects != null && p.StatusEffects.Count > 0) s += " " + string.Join(",", p.StatusEffects.Select(e => e.ToString().ToLower()));
            return s;
        }

        /// <summary>
        /// Null, so this component adds nothing.
        /// </summary>
        static string Describe(PlayerInteractable p) { return null; }

        static string Describe(Interactable station)
        {
            return (station.ownedItem != null ? "holds=" + station.ownedItem.itemName : "empty") + (station.highlighted ? " [highlighted]" : "");
        }

        static string Describe(SpawnerScript s)
        {
            // The spawners built here have a spawnTime of 3, so one press reads "presses=1/3".
            return "gives=" + B.Get<Item>(s, "toSpawn").itemName + " presses=" + B.Get<float>(s, "progress") + "/" + B.Get<float>(s, "spawnTime")
                + (B.Get<bool>(s, "onCooldown") ? " cooldown" : "") + (s.highlighted ? " [highlighted]" : "");
        }

        static string Describe(MovingBarrel b) { return B.Get<bool>(b, "isMoving") ? "rolling" : "waiting"; }

        /// <summary>
        /// Only an enabled emission with a constant rate above zero counts; otherwise nothing is
        /// shown.
        /// </summary>
        static string Describe(ParticleSystem p) { return p.emission.enabled && p.emission.rateOverTime.constant > 0 ? "emitting" : null; }
    }
}
