/*
 * Destroys its GameObject timeToLive seconds after Start, 1.5 by default.
 */
using UnityEngine;

public class GhostPassesOn : MonoBehaviour
{
    [SerializeField]
    private float timeToLive = 1.5f;

    private void Start()
    {
        Destroy(this.gameObject, timeToLive);
    }
}
