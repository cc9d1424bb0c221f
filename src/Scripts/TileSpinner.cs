/*
 * At start, it spins the object about its local up axis by a random whole 0–179 degrees.
 */
using UnityEngine;

public class TileSpinner : MonoBehaviour
{
    void Start()
    {
       transform.Rotate(Vector3.up, UnityEngine.Random.Range(0, 180));
    }
}
