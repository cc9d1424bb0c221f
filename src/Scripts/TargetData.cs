/*
 * Holds a projectile's target as either a plain GameObject or a row and column in a
 * ShipTileManager, with isTile choosing which. Every tile getter calls GetTile again, so results
 * follow the tile now in that slot.
 */
using UnityEngine;

public class TargetData
{
	private int row, column;
	/// <summary>
	/// Set only by the constructors and never changed afterwards.
	/// </summary>
	private bool isTile;
	private GameObject targetThatIsNotATileBecauseGameDesignersLikeToMessWithMyWellWrittenCodeUntilItBecomesHorrible;
	private ShipTileManager shipTileManager;

	// Create target data in case the target is not a tile
	public TargetData(GameObject target)
	{
		targetThatIsNotATileBecauseGameDesignersLikeToMessWithMyWellWrittenCodeUntilItBecomesHorrible = target;
		isTile = false;
	}

	// Create target data in case the target is a tile
	public TargetData(int row, int column, ShipTileManager shipTileManager)
	{
		this.row = row;
		this.column = column;
		this.shipTileManager = shipTileManager;
		isTile = true;
	}

	public GameObject GetObject()
	{
		if (isTile)
		{
			return shipTileManager.GetTile(row, column).gameObject;
		}
		else
		{
			return targetThatIsNotATileBecauseGameDesignersLikeToMessWithMyWellWrittenCodeUntilItBecomesHorrible;
		}
	}

	public Vector3 GetPosition()
	{
		if (isTile)
		{
			return shipTileManager.GetTile(row, column).transform.position;
		}
		else
		{
			return targetThatIsNotATileBecauseGameDesignersLikeToMessWithMyWellWrittenCodeUntilItBecomesHorrible.transform.position;
		}
	}

	public Transform GetRoot()
	{
		if (isTile)
		{
			// For tiles, the root comes from the manager rather than from the tile itself.
			return shipTileManager.transform.root;
		}
		else
		{
			return targetThatIsNotATileBecauseGameDesignersLikeToMessWithMyWellWrittenCodeUntilItBecomesHorrible.transform.root;
		}
	}
}
