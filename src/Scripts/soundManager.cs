/*
 * Serializable holders for a list of audio clips and a list of ints.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class clipList
{
    public List<AudioClip> clipsBackground = new List<AudioClip>();
}

public class permutation
{
    public List<int> val = new List<int>();
}
