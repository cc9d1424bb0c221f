/*
 * Writes the twelve layer names into LayerMask.names from index 8 onward, so "TileRowHitbox"
 * becomes layer 8 and "ItemInHand" becomes layer 19. Of looks a name up by number, so it only
 * resolves these names after Register has run.
 */
using UnityEngine;

namespace HappyHarbor
{
    /// <summary>The project's layer table (Unity's Tags and Layers settings).</summary>
    public static class Layers
    {
        static readonly string[] names =
        {
            "TileRowHitbox", "ShipTile", "Untargetable", "Hole", "Cannon", "Floor", "Player", "Plug",
            "HotPotato", "Megalodon", "ItemOnFloor", "ItemInHand"
        };

        public static void Register()
        {
            for (int i = 0; i < names.Length; i++) LayerMask.names[8 + i] = names[i];
        }

        public static int Of(string name) { return LayerMask.NameToLayer(name); }
    }
}
