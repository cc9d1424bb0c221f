/*
 * Spawns water-extinguish particles at this object, turned -90 degrees about Y, whenever it is
 * enabled.
 */
using UnityEngine;

public class BucketWater : MonoBehaviour
{
    private void OnEnable()
    {
        ParticleSystemManager.GetInstance().MakeParticles(ParticleType.waterExtinguishPaticles, transform, Quaternion.Euler(transform.rotation.eulerAngles + new Vector3(0, -90, 0)), 5);
    }
}
