/*
 * Pairs tile types with prefabs by position in two parallel lists, with ListWrapper holding one
 * row of tiles.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ListWrapper
{
    public List<Tiles> rowList;
}

[System.Serializable]
public class TileList
{
    [SerializeField]
    public List<Tiles> tileList;

    [SerializeField]
    public List<ShipTile> prefabList;

    public ShipTile GetPrefab(Tiles tile)
    {
        // Starting at 0 means an unlisted tile returns prefabList[0], and on duplicates the first
        // match wins.
        int index = 0;

        for (int i = 0; i < tileList.Count; i++)
        {
            if (tileList[i] == tile)
            {
                index = i;
                break;
            }
        }

        return prefabList[index];
    }
}
