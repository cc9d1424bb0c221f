/*
 * Holds the settings and grid position of one ship deck tile. Walkability comes from the game
 * manager's list, and tiles alternate orientation in a checkerboard.
 */
using UnityEngine;

public class ShipTile : MonoBehaviour{

	[Header("Tile proprieties")]
	public float damageReductionPercent = 0;
	public bool isRepairable = false;
	public bool canHaveTurrets = false;
	public static float tileLength = 2f;
	public Tiles tileType;

	[Header("Ship tile debug info")]
	public int row;
	public int column;
	public int deckIndex;
	[HideInInspector] public AIWaypoint waypoint;
	public bool isTargetable = true;

    public bool IsWalkable() {
		if(InGameManager.Instance == null) {
			return false;  // if not in a game, we're in root
        }
		return InGameManager.Instance.walkableTiles.Contains(tileType);
	}

	// Draws visual cross on tiles
	protected virtual void Start() {
		// Tiles where row plus column is even, such as (0,0) or (1,3), turn 90 degrees. Cannon
		// tiles keep their orientation.
		if((row+column) % 2 == 0 && tileType!=Tiles.Cannon) {
			transform.Rotate(0, 90, 0);
		}
	}

	
}
