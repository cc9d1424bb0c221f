/*
 * Marks one ship tile row; GetTileList passes its row index and the repairable flag on to the
 * manager's GetRow.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class TileRowDetector : MonoBehaviour
{

    public ShipTileManager tilesManager;
    public int tileRow;

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 0.25f, 0.5f);
        // Draws a translucent yellow box in the editor, sized by local scale.
        Gizmos.DrawCube(transform.position, transform.localScale);
    }

    public List<ShipTile> GetTileList(bool targetRepairable)
    {
        return tilesManager.GetRow(tileRow, targetRepairable);
    }
}
