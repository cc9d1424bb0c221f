/*
 * An Interactable that holds one random Item from spawnable and refills itself spawnTime seconds
 * after that item is taken. Placing items and actions are always refused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomSpawnerScript : Interactable
{
    [SerializeField]
    List<Item> spawnable;

    [SerializeField]
    private float spawnTime = 5.0f;

    // Start is called before the first frame update
    void Start()
    {
        // spawnable needs at least one entry; with an empty list this index is out of range.
        ownedItem = spawnable[Random.Range(0, spawnable.Count)];   
    }

    public override Item Get()
    {

        // A Get while empty returns null and starts no extra refill, so each taken item starts
        // only one coroutine.
        if (ownedItem != null)
        {
            StartCoroutine(GenerateItem());
        }
        Item returnItem = ownedItem;
        ownedItem = null;
        return returnItem;
    }

    public override bool Place(Item given)
    {
        return false;
    }

    public override bool DoAction(GameObject player)
    {
        return false;
    }


    IEnumerator GenerateItem()
    {
        Debug.Log("Started generating item");
        yield return new WaitForSeconds(spawnTime);
        int index = Random.Range(0, spawnable.Count);
        ownedItem = spawnable[index];
        Debug.Log("Item generated");
    }
}
