/*
 * Holds serializable tile rules and turns them into lookup dictionaries. TilePair compares its two
 * Tiles by value, so it can key a Dictionary. GetDictionary maps each (replacement, original) pair
 * to the resulting tile, and GetOverrideList maps first to second. Both builders use
 * Dictionary.Add, so a duplicate key in the serialized lists throws ArgumentException.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class TilePair : System.IEquatable<TilePair>
{
    public Tiles first;
    public Tiles second;

    public TilePair(Tiles first, Tiles second)
    {
        this.first = first;
        this.second = second;
    }

    public bool Equals(TilePair other)
    {
        // If parameter is null, return false. 
        if (Object.ReferenceEquals(other, null))
        {
            return false;
        }

        // Return true if the fields match. 
        // Note that the base class is not invoked because it is 
        // System.Object, which defines Equals as reference equality. 
        return first.Equals(other.first) && second.Equals(other.second);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 27;
            // Seed 27 gives 13*27 + h(first) = 351 + h1, then 13*(351 + h1) + h2, and unchecked
            // lets overflow wrap. Swapped pairs usually hash differently, matching the
            // order-sensitive Equals.
            hash = (13 * hash) + first.GetHashCode();
            hash = (13 * hash) + second.GetHashCode();
            return hash;
        }
    }
}


[System.Serializable]
public class TileCombination
{
    public Tiles replacementTile;
    public Tiles originalTile;
    public Tiles resultingTile;
}


[System.Serializable]
public class ReplacementList
{
    [SerializeField]
    public List<TileCombination> combinationsList;

    [SerializeField]
    public List<TilePair> overrideList;

    [SerializeField]
    public List<Tiles> invulnerableTiles;

    public Dictionary<TilePair, Tiles> GetDictionary()
    {
        Dictionary<TilePair, Tiles> result = new Dictionary<TilePair, Tiles>();

        foreach (TileCombination tileCombo in combinationsList)
        {
            // The key puts the replacement tile first and the original second, so lookups must
            // build their TilePair in that order.
            result.Add(new TilePair(tileCombo.replacementTile, tileCombo.originalTile), tileCombo.resultingTile);
        }

        return result;
    }

    public Dictionary<Tiles, Tiles> GetOverrideList()
    {
        Dictionary<Tiles, Tiles> result = new Dictionary<Tiles, Tiles>();

        foreach (TilePair tileCombo in overrideList)
        {
            result.Add(tileCombo.first, tileCombo.second);
        }

        return result;
    }
}
