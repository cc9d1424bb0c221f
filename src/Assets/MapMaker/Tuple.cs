/*
 * Serializable record of a prefab, two object slots and four player flags.
 */
using UnityEngine;

[System.Serializable]
public class Tuple
{
	public GameObject prefab;
  public GameObject[] objects = new GameObject[2];
  public bool[] players = new bool[4];
}
