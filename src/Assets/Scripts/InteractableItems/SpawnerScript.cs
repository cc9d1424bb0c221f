/*
 * Dispenses an item from an endless supply. Each Get call adds one to progress, and once progress
 * reaches spawnTime the configured item is handed out and a cooldown starts. Update counts the
 * cooldown up to cooldownTime. The spawner never accepts items or actions.
 */
using UnityEngine;

public class SpawnerScript : Interactable
{
    private int shipIndex;
    private ButtonScript buttonManager;

    private bool onCooldown = false;
    private float actualCooldown = 0.0f;

    [SerializeField]
    private Item toSpawn;

    float progress;
    [SerializeField]
    private float spawnTime = 1;

    [SerializeField]
    private float cooldownTime = 5.0f;
    // Start is called before the first frame update
    void Start()
    {
        ownedItem = null;
        progress = 0;
        Transform shipTransform = this.transform.root;
        if (shipTransform.name == "ShipB") shipIndex = 1;
        else shipIndex = 0;
        buttonManager = ButtonScript.instance;

        onCooldown = false;
        actualCooldown = 0.0f;
    }

    public override bool DoAction(GameObject player)
    {
        return false;
    }

    /// <summary>
    /// Fraction of the required pick-up presses done; for example, 2 presses with spawnTime 3 give
    /// about 0.67.
    /// </summary>
    public float GetProgress()
    {
        return progress / spawnTime;
    }

    // Update is called once per frame
    void Update()
    {
        // The check runs before the increment, so the cooldown clears on the frame after it
        // reaches cooldownTime.
        if (actualCooldown >= cooldownTime)
        {
            onCooldown = false;
            actualCooldown = 0.0f;
        }
        if (onCooldown)
        {
            actualCooldown += Time.deltaTime;
        }
    }

    public override Item Get()
    {
        if (onCooldown)
        {
            return null;
        }

        // Example: with spawnTime 3 the first two calls return null and the third returns toSpawn;
        // with the default of 1, the first call succeeds.
        progress += 1;
        if (progress >= spawnTime)
        {
            if (ownedItem == null)
            {
                progress = 0;
                buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
                onCooldown = true;
                return toSpawn;
            }
            else
                return null;
        }
        else return null;
    }

    public override bool Place(Item given)
    {
        return false;
    }

    /// <summary>
    /// Highlights only for empty-handed players, who are the only ones able to take from it.
    /// </summary>
    public override void SetHighLight(Item playerHeldItem)
    {
        if (playerHeldItem == null)
        {
            base.SetHighLight(playerHeldItem);
        }
    }
}
