/*
 * Runs a timed storm event that drops projectiles onto random tiles of both ships. StartEvent
 * plays a thunder sound, sets the countdown to duration and starts the RainFireBaby coroutine.
 * Update counts realTime down while eventActive and calls StopEvent at zero, which clears the flag
 * and stops the coroutine. The rain field is the guard, so a repeated StartEvent or StopEvent does
 * nothing. Each volley fires a random number of shots, one per ship per shot, then waits
 * timeBetweenShots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntermediaryStorm : RandomEvent {

	#region variables
	[SerializeField] private DeliverableItem ammo;
    [SerializeField] private int minFireRate = 1;
    [SerializeField] private int maxFireRate = 1;
    [SerializeField] private float timeBetweenShots = 5;
    [SerializeField] private float spawnHeight = 10;
    [SerializeField] private float duration = 10;

    private int fireRate;
    private float realTime = 10;

    private ShipTileManager tileManagerA;
    private ShipTileManager tileManagerB;

    private List<ShipTile> availableTilesA;
    private List<ShipTile> availableTilesB;

    private SoundManager soundManager;

    private IEnumerator rain;

    #endregion

    #region Unity callback methods
    // Use this for initialization
    void Start () {
        tileManagerA = InGameManager.Instance.shipsTileManager[0].GetComponent<ShipTileManager>();
        tileManagerB = InGameManager.Instance.shipsTileManager[1].GetComponent<ShipTileManager>();

        soundManager = SoundManager.Instance;
    }
    void Update() {
        if (eventActive)
            realTime -= Time.deltaTime;

        if (realTime <= 0)
            StopEvent();
    }
    #endregion

    #region public methods
    public override void StartEvent ()
    {
        if (rain == null)
        {
            soundManager.PlaySoundAtGameObject("Thunder", this.gameObject, false);

            eventActive = true;
            realTime = duration;
            rain = RainFireBaby ();
            StartCoroutine(rain);
        }
    }

    public override void StopEvent ()
    {
        if (rain != null)
        {
            eventActive = false;
            StopCoroutine(rain);
            rain = null;
        }
    }

    #endregion

    #region private methods
    IEnumerator RainFireBaby ()
    {
        while (eventActive)
        {
            // The integer overload of Random.Range excludes the upper bound, hence the +1; with
            // min 1 and max 3 a volley has 1, 2 or 3 shots.
            int fireRate = Random.Range (minFireRate, maxFireRate + 1);
            for (int i = 0; i < fireRate; i++)
            {
                // The tile lists are fetched again before every shot, so each pick uses the ship's
                // current tiles; an empty list skips that ship.
                availableTilesA = tileManagerA.GetAreaOfEffect (0,0,false,AreaTypes.All);
                availableTilesB = tileManagerB.GetAreaOfEffect (0,0,false,AreaTypes.All);

                if (availableTilesA.Count != 0)
                {
                    GameObject target = GetRandomTile (availableTilesA).gameObject;

                    // The projectile starts straight above its tile, so a tile at y 0 with a
                    // spawnHeight of 10 spawns it at y 10.
                    Deliver (target.transform.position + Vector3.up * spawnHeight, target.transform);
                    Debug.Log("Shot ship A");
                }

                if (availableTilesB.Count != 0)
                {
                    GameObject target = GetRandomTile (availableTilesB).gameObject;

                    Deliver (target.transform.position + Vector3.up * spawnHeight, target.transform);
                    Debug.Log("Shot ship B");
                }
            }

            yield return new WaitForSeconds (timeBetweenShots);
        }
    }

    private void Deliver (Vector3 spawnPosition, Transform target) 
    {
		Projectile rocket = Instantiate (ammo.projectile, spawnPosition, Quaternion.identity);
		rocket.SetEffect (ammo.effect);
		rocket.SetTarget (target.gameObject);
	}

    private ShipTile GetRandomTile (List<ShipTile> availableTiles) {
        // The integer Random.Range keeps the index in 0..Count-1, and callers check Count first
        // because an empty list has no valid index.
        int index = Random.Range (0, availableTiles.Count);
        return availableTiles[index];
    }
    #endregion
}
