/*
 * Base asset for tile effects: area type, the tile type that tiles are changed to, whether
 * repairable tiles count, and where particles are placed and how they are rotated.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Tile Effect", menuName = "Effects/Tile Effects/TileEffect")]
[RegisterEffectHandler(typeof (TileEffectHandler))]
public class TileEffect : Effect {
    [Header("Tile Effects")]
    public AreaTypes aoe;
    public Tiles tileType;
        public bool canRepair;
    public Vector3 tileParticleEffectOffset = new Vector3(0, .25f, 0);
    public Quaternion particleRotation = Quaternion.Euler(-90, 0, 0);
}
