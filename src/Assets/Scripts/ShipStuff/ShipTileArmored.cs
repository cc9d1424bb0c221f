/*
 * Counts elapsed time. Once that passes duration, it asks the parent ShipTileManager to replace
 * this tile with replaceTile.
 */
using UnityEngine;

public class ShipTileArmored : ShipTile {
	public Tiles replaceTile;
	public float progress = 0;
	public float duration = 10;

	public float GetProgress() {
		return progress / duration;
	}
	void Update() {
		progress += Time.deltaTime;
		if(progress > duration) {
			GetComponentInParent<ShipTileManager>().RefreshTile(row, column, replaceTile);
		}
	}
}
