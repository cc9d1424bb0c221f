/*
 * Every timeBetweenSpawns seconds, picks a random prefab and a random spawn point and instantiates
 * the prefab as a child of that point. BirbMover instances are also given the shared centre point.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentalSpawner : MonoBehaviour
{
    [SerializeField]
    List<GameObject> toSpawn;

    [Header("Spawn Points")]
    [SerializeField]
    float timeBetweenSpawns;
    [SerializeField]
    List<Transform> spawnPoints;
    [SerializeField]
    Transform centerPoint;

    float currentTime;

    // Use this for initialization
    void Start () {
        currentTime = 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
        currentTime += Time.deltaTime;

        if (currentTime >= timeBetweenSpawns)
        {
            // The timer resets to zero, so any overshoot of the interval is dropped.
            currentTime = 0;
            var model = GetModelToSpawn();
            Spawn(model);
        }
            
    }

    /// <summary>
    /// Returns a gameobject to spawn
    /// </summary>
    private GameObject GetModelToSpawn()
    {
        // Both lists must be non-empty for the random index to be valid.
        int index = Random.Range(0, toSpawn.Count);
        return toSpawn[index];
    }

    private void Spawn(GameObject modelPrefab)
    {
        int index = Random.Range(0, spawnPoints.Count);
        var spawnPoint = spawnPoints[index];

        // The instance is parented to the spawn point and placed relative to it.
        var model = Instantiate(modelPrefab, spawnPoint);

        if(model.GetComponent<BirbMover>() != null && centerPoint != null)
        {
            // This runs right after instantiation, before the new object's Start, which reads the
            // centre point.
            model.GetComponent<BirbMover>().SetCenterPoint(centerPoint);
        }
        
    }
}
