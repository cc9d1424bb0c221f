/*
 * Item asset, made from the Items/Projectile menu, bundling a projectile type, effect, projectile
 * and cooldown.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Projectile", menuName = "Items/Projectile")]
public class DeliverableItem : Item
{
    public ProjectileType type;    
    public Effect effect;
    public Projectile projectile;
    public float cooldown = 10f;    
}
