/*
 * Moves one tidal wave sideways each frame at a signed speed set by SetParameters, which must be
 * called after spawning because the default speed is zero. A real wave destroys interactable
 * items, respawns players it touches and resets slime or fire tiles to normal. Once it crosses its
 * end x it hides the TidalWave safe zones and turns fake, after which it no longer acts. If it is
 * still real when its lifetime runs out, it calls StopEvent on the TidalWave found in the scene.
 */
using UnityEngine;

public class WaveController : MonoBehaviour
{
    float direction;
    float lifeTime;
    float playerRespawnTime;
    bool isFake;
    /// <summary>
    /// End points on the x axis: a wave moving left ends below -32, and one moving right ends above
    /// 35.
    /// </summary>
    private float endingForWaveFromRight = -32f;
    private float endingForWaveFromLeft = 35f;

    // Update is called once per frame
    void Update()
    {
        transform.Translate(Vector3.right * direction * Time.deltaTime);

        // This runs every frame while the wave stays real after its lifetime ends, until StopEvent
        // destroys it.
        if (lifeTime <= 0 && isFake == false)
        {
            FindObjectOfType<TidalWave>().StopEvent();
        }

        if (isFake == false)
        {
            if (direction > 0)
            {
                if (transform.position.x > endingForWaveFromLeft)
                {
                    Debug.Log("stanga");
                    GameObject.Find("Events").transform.Find("Tidal Wave").gameObject.GetComponent<TidalWave>().HideSafeZones();
                    // Marking the wave fake stops any further hits, safe zone hiding and StopEvent
                    // calls from it.
                    isFake = true;
                }
            }
            
            if (direction < 0)
            {
                if (transform.position.x < endingForWaveFromRight)
                {
                    Debug.Log("dreapta");
                    GameObject.Find("Events").transform.Find("Tidal Wave").gameObject.GetComponent<TidalWave>().HideSafeZones();
                    isFake = true;
                }
            }
        }

        lifeTime -= Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isFake == false)
        {
            // The branches are exclusive and checked in order, so an interactable item is only
            // destroyed and never treated as a player or a tile.
            if (other.gameObject.GetComponent<RealItem>() != null && other.gameObject.tag == "Interactable")
            {
                Destroy(other.gameObject);
            }
            else if (other.gameObject.tag == "Player" || other.gameObject.GetComponent<PlayerController>() != null)
            {
                other.gameObject.GetComponent<PlayerController>().FindTheOtherPlayerAndChange();
                // playerNumber starts at 1, so subtracting one gives the spawn slot; for example,
                // player 2 maps to slot 1.
                SpawnCharacters.Instance.SpawnPlayer((other.gameObject.GetComponent<PlayerController>().playerNumber - 1), true,
                    playerRespawnTime);
            }
            else if (other.gameObject.GetComponent<ShipTileSlime>() != null)
            {
                var tile = other.GetComponent<ShipTileSlime>();
                var tileManager = other.GetComponentInParent<ShipTileManager>();

                // The tile is reset through the ShipTileManager above it, using the tile's row and
                // column.
                tileManager.RefreshTile(tile.row, tile.column, Tiles.Normal);
            }
            else if (other.gameObject.GetComponent<ShipTileFire>() != null)
            {
                var tile = other.GetComponent<ShipTileFire>();
                var tileManager = other.GetComponentInParent<ShipTileManager>();

                tileManager.RefreshTile(tile.row, tile.column, Tiles.Normal);
            }
        }
    }
    
    public void SetParameters(bool newIsFake, float newDirection, float newLifeTime, float newPlayerRespawnTime)
    {
        isFake = newIsFake;
        direction = newDirection;
        lifeTime = newLifeTime;
        playerRespawnTime = newPlayerRespawnTime;
    }
}
