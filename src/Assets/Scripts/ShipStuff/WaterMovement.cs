/*
 * Scrolls two water tiles along waterPlace.forward so that they leapfrog into an endless strip.
 * Each tile moves speed times timeScale per frame, and once it is offset away from waterPlace it
 * is replaced by a random prefab placed one offset behind the other tile.
 */
using UnityEngine;

public class WaterMovement : MonoBehaviour {

    public GameObject[] waterPref;
    public Transform waterPlace;
    private GameObject[] waters;
    public float offset = 140f;
    public float speed = 1f;

    void Start()
    {
        waters = new GameObject[2];
        waters[0] = Instantiate(waterPref[0], waterPlace.position, waterPref[0].transform.rotation, waterPlace);
        waters[1] = Instantiate(waterPref[0], waterPlace.position - waterPlace.forward * offset, waterPref[0].transform.rotation, waterPlace);

    }
    void Update()
    {

        if (Vector3.Distance(waters[0].transform.position, waterPlace.position)<offset) {
            waters[0].transform.position +=  waterPlace.forward * speed * Time.timeScale;
        } else
        {
            int rnd = Random.Range(0, waterPref.Length) % waterPref.Length;
            Destroy(waters[0]);
            waters[0] = Instantiate(waterPref[rnd], waterPlace.position, waterPref[rnd].transform.rotation, waterPlace); 
            // waters[1] hasn't moved yet this frame, so the new tile is placed one step closer to
            // keep the gap at exactly offset after that move.
            waters[0].transform.position = waters[1].transform.position - waterPlace.forward * (offset-speed * Time.timeScale);
        }

        if (Vector3.Distance(waters[1].transform.position, waterPlace.position) < offset) {
            waters[1].transform.position += waterPlace.forward * speed * Time.timeScale;
        } else
        {
            int rnd = Random.Range(0, waterPref.Length) % waterPref.Length;
            Destroy(waters[1]);
            waters[1] = Instantiate(waterPref[rnd], waterPlace.position, waterPref[rnd].transform.rotation, waterPlace);
            // waters[0] has already moved this frame, so a plain offset keeps the gap.
            waters[1].transform.position = waters[0].transform.position - waterPlace.forward * offset;
        }
    }
}
