/*
 * Builds a char-to-tile lookup by pairing charCodes[i] with tileTypes[i] from two parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TileMap
{
    [SerializeField]
    public List<Tiles> tileTypes;

    [SerializeField]
    public List<char> charCodes;

    public Dictionary<char, Tiles> GetDictionary()
    {
        Dictionary<char, Tiles> result = new Dictionary<char, Tiles>();

        for (int i = 0; i < tileTypes.Count; i++)
        {
            // A repeated char makes Add throw, and a shorter charCodes list throws an index error.
            result.Add(charCodes[i], tileTypes[i]);
        }

        return result;
    }
}
