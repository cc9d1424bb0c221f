/*
 * Tracks burning ship tiles and spreads fire from them on a timer. AddTile and RemoveTile keep
 * firesList and the fire sound in step; Update counts down a timer per FirePatch when
 * clusterEnabled, or else one global timer while any fire burns, and each expiry calls SpreadFire,
 * which uses fireSpreadRamp to decide how hard fire spreads.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirePatch {

	public List<ShipTileFire> firesCluster;
	public int size;
	public float timeUntilMeltdown;
}

[System.Serializable]
public class FireSpread {
	public int maximumClusterSize;
	public int minimumTilesAffected;
	public int maximumTilesAffected;
}

public class ShipFireManager : MonoBehaviour {
	public float defaultMeltdownTime = 5;
	private float globalTimeUntilMeltdown;

	public bool clusterEnabled;

	public List<FireSpread> fireSpreadRamp;

	public List<FirePatch> patchesList;
	public List<ShipTileFire> firesList;

	private SoundManager soundManager;
	private AudioSource audioSource;
	private bool fireUpdateted;

	void Start() {
		soundManager = SoundManager.Instance;
		globalTimeUntilMeltdown = defaultMeltdownTime;
	}

	void UpdateClusters() {
		fireUpdateted = false;
	}

	void Update() {
		if (clusterEnabled) {
			foreach (FirePatch cluster in patchesList) {
				cluster.timeUntilMeltdown -= Time.deltaTime;
				if (cluster.timeUntilMeltdown < 0) {
					cluster.timeUntilMeltdown = defaultMeltdownTime;
					SpreadFire(cluster);
					
				}
			}
			if (fireUpdateted) {
				UpdateClusters();
			}
		} else {
			if (firesList.Count>0) {
				globalTimeUntilMeltdown -= Time.deltaTime;
				if (globalTimeUntilMeltdown < 0) {
					globalTimeUntilMeltdown = defaultMeltdownTime;
					SpreadFire();
				}
			}
		}
		
	}

	void SpreadFire(FirePatch patch) {
		//spread on melt
		int fireAffectFactor = 0;
		// Choose the first ramp entry whose maximumClusterSize is at least the size, or else the
		// last entry; ramp sizes 3, 6, 10 with 5 fires give index 1.
		while(fireAffectFactor < fireSpreadRamp.Count - 1 && fireSpreadRamp[fireAffectFactor].maximumClusterSize < patch.size) {
            fireAffectFactor++;
        }
		// Tiles are drawn at random with repeats allowed, so one tile can be picked more than
		// once.
		for(int i=0; i< fireSpreadRamp[fireAffectFactor].maximumTilesAffected; i++) {
			int tileRan = UnityEngine.Random.Range(0, patch.size);
			patch.firesCluster[tileRan].meltdownTile();
		}
		
		fireUpdateted = true;
	}

	void SpreadFire() {
		int fireAffectFactor = 0;
		while (fireAffectFactor < fireSpreadRamp.Count - 1 && fireSpreadRamp[fireAffectFactor].maximumClusterSize < firesList.Count) {
			fireAffectFactor++;
		}
		// Random.Range with ints excludes its upper bound, hence the + 1 so maximumTilesAffected
		// can be reached.
		int tilestoEffect = UnityEngine.Random.Range(fireSpreadRamp[fireAffectFactor].minimumTilesAffected, fireSpreadRamp[fireAffectFactor].maximumTilesAffected + 1);
		for (int i = 0; i < tilestoEffect; i++) {
			// The border is rebuilt on each pass from the current firesList.
			List<ShipTileFire> tilesBordering = GetFireBorder(firesList);
			if (tilesBordering.Count > 0) {
				int tileRan = UnityEngine.Random.Range(0, tilesBordering.Count);
				tilesBordering[tileRan].meltdownTile();
			}
		}
	}

	/// <summary>
	/// Keeps the fire tiles whose area of effect from this object's ShipTileManager is non-empty.
	/// </summary>
	private List<ShipTileFire> GetFireBorder(List<ShipTileFire> tilesList) {
		List<ShipTileFire> borderTiles = new List<ShipTileFire>();
		foreach (ShipTileFire fireTile in tilesList) {
			if (GetComponent<ShipTileManager>().GetAreaOfEffect(fireTile.row, fireTile.column, false, AreaTypes.CrossRandom).Count > 0) {
				borderTiles.Add(fireTile);
			}
		}
		return borderTiles;
	}

	public void AddTile(ShipTileFire tile) {
		if (soundManager && firesList.Count == 0) {
			audioSource = soundManager.PlaySoundAtGameObject("Fire", gameObject, true);
		}
		firesList.Add(tile);
	}

	public void RemoveTile(ShipTileFire tile) {
		firesList.Remove(tile);
		// Resetting the timer when the last fire goes out makes a new fire wait the full
		// defaultMeltdownTime before spreading.
		if (firesList.Count == 0) {
			globalTimeUntilMeltdown = defaultMeltdownTime;
			if (soundManager) {
				soundManager.StopSoundAtAudioSource(audioSource, 1);
			}

		}
	}
}
