/*
 * Fires every fireRate seconds. Update starts TurretShoot only while fire is false, and the
 * coroutine waits, fires, and clears the flag, so at most one shot is pending.
 */
using System.Collections;
using UnityEngine;

public class TurretScript : MonoBehaviour
{
    public GameObject ballz;
    public float fireRate = 5f;
    private bool fire = false;

    // Start is called before the first frame update
    void Start()
    {
        GetComponentInChildren<Animator>().SetBool("StartTurretAnim", true);
    }

    void Update()
    {
        if(!fire){
            fire = true;
            StartCoroutine(TurretShoot());
        }
    }

    IEnumerator TurretShoot(){
        yield return new WaitForSeconds(fireRate);
        // This uses the single-argument Deliver, which finds its target by raycast from the
        // cannon.
        GetComponentInChildren<Transform>().GetComponentInChildren<ProjectileDeliverySystem>().Deliver((DeliverableItem)ballz.GetComponent<RealItem>().GetItem());
        fire = false;
    }
}
