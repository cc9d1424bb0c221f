/*
 * Drives a crafting table's light and particle color from the item just crafted. Start puts the
 * light in its dim default state. SetColor picks a color by the item's projectile type and raises
 * or lowers the intensity. SpawnParticles reads the color last chosen, so calling it after
 * SetColor makes the particles match the light.
 */
using UnityEngine;

public class CraftingTableEffects : MonoBehaviour
{
    [SerializeField]
    private Color ghostColor = Color.white;

    [SerializeField]
    private Color slimeColor = Color.green;

    [SerializeField]
    private Color drunkenColor = Color.red;

    [SerializeField]
    private Color defaultColor = Color.yellow;

    [SerializeField]
    private float activeIntensity = 1.5f;

    [SerializeField]
    private float inactiveIntensity = 0.5f;

    [SerializeField]
    private Light craftLight = null;

    [SerializeField]
    private ParticleType craftingParticlesType;

    [SerializeField]
    private Vector3 particleOffset = new Vector3(0, 0.3f, 0);

    private Color currentColor;

    /// <summary>
    /// Turns the table's light to default color and low intensity
    /// </summary>
    private void Start()
    {
        // craftLight defaults to null and is used here without a check, so it must be assigned in
        // the Inspector.
        currentColor = defaultColor;
        craftLight.color = currentColor;
        craftLight.intensity = inactiveIntensity;
    }

    /// <summary>
    /// Sets the color of light and particles to indicate the finished creation
    /// </summary>
    /// <param name="craftedItem">Craft item to choose color for</param>
    public void SetColor(DeliverableItem craftedItem = null)
    {
        // Passing nothing, or null, resets the table to the default color and low intensity.
        if (craftedItem == null)
        {
            currentColor = defaultColor;
            craftLight.intensity = inactiveIntensity;
        }
        else
        {
            switch (craftedItem.type)
            {
                case ProjectileType.Slime:
                    currentColor = slimeColor;
                    break;
                case ProjectileType.Ghost:
                    currentColor = ghostColor;
                    break;
                case ProjectileType.DrunkenBarrel:
                    currentColor = drunkenColor;
                    break;
                // An unlisted type keeps whatever color was set before, but the intensity below
                // still goes to active.
                default:
                    break;
            }

            craftLight.intensity = activeIntensity;
        }

        craftLight.color = currentColor;
    }

    /// <summary>
    /// Spawns particles at the crafting table
    /// </summary>
    public void SpawnParticles()
    {
        // MainModule is a struct that writes through to its particle system, so setting startColor
        // on this copy still takes effect.
        var main = ParticleSystemManager.GetInstance().MakeParticles(craftingParticlesType, craftLight.transform, particleOffset, 2f).main;
        main.startColor = currentColor;
    }
}
