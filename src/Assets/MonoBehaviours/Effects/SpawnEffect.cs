/*
 * Effect data holding a prop prefab, handled by SpawnEffectHandler.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New spawn effect", menuName = "Effects/SpawnEffect")]
[RegisterEffectHandler(typeof(SpawnEffectHandler))]
public class SpawnEffect : Effect
{
    public GameObject propToSpawn;
}
