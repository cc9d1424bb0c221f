/*
 * Runs a crafting table that takes items of one type until it holds recipeDimension of them, then
 * builds progress each time a player acts on it, and hands out the result. Place passes
 * ingredients to CraftingSystem and counts them. DoAction adds progress and, at spawnTime, awards
 * forge score and stores the CraftingSystem.Craft() result as ownedItem for Get to return.
 * SetHighLight bumps itCanInteract, and Update polls that counter to decide when the button hint
 * pops up.
 */
using UnityEngine;

public class CraftingTableScript : Interactable
{
    public SoundManager soundManager;
    public AudioSource forgeAudioSource;
    int shipIndex;
    public ButtonScript buttonManager;
    Progress progressScript;

    [SerializeField] private ItemType typeCrafted;
    float progress;
    public float currentIngredients;
    CraftingSystem craftingSystem;
    float time;
    float auxTime;
    int itCanInteract;

    public float timeForShowingTheHint = 3f;
    bool isShowingHint;

    [SerializeField]
    Item placeholder;

    [SerializeField]
    bool isCraftingTable;

    void Start()
    {
        ownedItem = null;
        progress = 0;
        currentIngredients = 0;
        soundManager = SoundManager.Instance;
        craftingSystem = gameObject.GetComponent<CraftingSystem>();
        buttonManager = ButtonScript.instance;
        // The ship index comes from the root object's name: a root named ShipB gives 1 and any
        // other root gives 0. It selects the team score row and the ButtonScript.Check target.
        Transform shipTransform = transform.root;
        if (shipTransform.name == "ShipB")
            shipIndex = 1;
        else shipIndex = 0;
        progressScript = GetComponent<Progress>();
    }

    public float craftingSpeedModifier = 1.0f;

    [SerializeField]
    int spawnTime = 5;

    [SerializeField]
    int recipeDimension = 2;

    /// <summary>
    /// Returns the fraction the progress slider shows, for example 2.5 progress with spawnTime 5
    /// gives 0.5.
    /// </summary>
    public float GetProgress()
    {
        return progress / spawnTime;
    }

    private void Update()
    {
        progressScript.SetSliderValue(GetProgress());
        CheckInterectionForTime();
    }

    private void ShowHint()
    {
        // Button 1 is shown only at exactly two ingredients, whatever recipeDimension is; any
        // other count shows button 0.
        if (currentIngredients == 2)
        {
            Debug.Log("Apasa X");
            GetComponent<Progress>().ShowButton(1);
        }
        else
        {
            Debug.Log("Apasa A");
            GetComponent<Progress>().ShowButton(0);
        }
    }

    /// <summary>
    /// itCanInteract counts SetHighLight calls, and this method checks it in 0.2 second windows.
    /// Fewer than 9 calls in a window resets all hint state. Nine or more start a new window while
    /// time keeps growing until the hint fires once. At 60 frames per second with a highlight every
    /// frame, about 12 calls land in each window.
    /// </summary>
    private void CheckInterectionForTime()
    {
        // This runs before time is advanced, so the hint appears one frame after the threshold is
        // crossed.
        if(time > timeForShowingTheHint && !isShowingHint)
        {
            ShowHint();
            isShowingHint = true;
        }
        
        if (itCanInteract > 0)
        {
            time += Time.deltaTime;
            auxTime += Time.deltaTime;
            if (auxTime > 0.2)
            {
                if (itCanInteract < 9)
                {
                    ResetHints();
                }
                else
                {
                    // Setting the counter to 1 rather than 0 keeps the branch above active, so
                    // time keeps accumulating.
                    itCanInteract = 1;
                    auxTime = 0f;
                }
            }
        }
    }
    
    void ResetHints()
    {
        time = 0f;
        itCanInteract = 0;
        auxTime = 0f;
        isShowingHint = false;
        GetComponent<Progress>().UnShowButton();
    }

    /// <summary>
    /// Accepts only typeCrafted items while there is room, and only if CraftingSystem.AddItem
    /// succeeds. The accepted item becomes ownedItem, and the hint timer restarts.
    /// </summary>
    public override bool Place(Item given)
    {
        if (given.GetItemType() == typeCrafted && currentIngredients < recipeDimension)
        {
            bool success = craftingSystem.AddItem(given);
            if (success == true)
            {
                buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
                this.ownedItem = given;
                currentIngredients++;
                ResetHints();
                return true;
            }
            else return false;
        }
        return false;
    }

    public override bool DoAction(GameObject player)
    {
        Debug.Log("Table do action");
        PlayerController playerController = player.GetComponent<PlayerController>();
        if(playerController == null)
        {
            Debug.Log("CraftingTable: No player controller detected!");
        }
        // Nothing happens until the recipe is full.
        if (currentIngredients == recipeDimension)
        {
            ResetHints();
            // This uses Unity's object-to-bool conversion, so it only checks that the sound
            // manager exists.
            if (soundManager != false)
            {
                if(isCraftingTable)
                    soundManager.PlaySoundAtGameObject("Crafting", this.gameObject);
                else
                {
                    // The forge sound starts only while no source is stored, so repeated presses
                    // do not start more copies.
                    if (forgeAudioSource == null)
                    {
                        forgeAudioSource = soundManager.PlaySoundAtGameObject("Forge", this.gameObject);
                    }
                }
            }

            // With a modifier of 1, a player craftingSpeed of 1 and spawnTime 5, five presses
            // finish the craft.
            progress += craftingSpeedModifier * playerController.craftingSpeed;
            if (progress >= spawnTime)
            {
                GameManager.Instance.teamScore[shipIndex][(int)GameManager.ScoreType.forge] += 300;
                progress = 0;
                currentIngredients = 0;
                ownedItem = craftingSystem.Craft();
                buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabX);

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With zero ingredients, returns and clears whatever result is held, or null. With one
    /// ingredient outside the tutorial, it returns Craft() and decrements the count. Two or more
    /// ingredients give null.
    /// </summary>
    public override Item Get()
    {
        if (currentIngredients == 0)
        {
            Item item = ownedItem;
            ownedItem = null;

            if (item != null)
                buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);

            return item;
        }
        else if (currentIngredients == 1)
        {
            if (TutorialManager.Instance.tutorial == true)
                return null;

            Item craftedItem = craftingSystem.Craft();
            ownedItem = null;
            currentIngredients--;
            return craftedItem;
        }
        return null;
    }

    /// <summary>
    /// The table highlights and counts toward the hint window in two cases. The first is when the
    /// player holds a fitting ingredient that is not named PlayerItem and there is room. The second
    /// is when the player is empty-handed and the table either holds an item or has a full recipe.
    /// </summary>
    public override void SetHighLight(Item playerHeldItem)
    {
        if (playerHeldItem != null && playerHeldItem.itemName != "PlayerItem")
        {
            if (playerHeldItem.GetItemType() == typeCrafted && currentIngredients < recipeDimension)
            {
                itCanInteract += 1;
                base.SetHighLight(playerHeldItem);
            }
        }
        if (playerHeldItem == null)
        {
            if (ownedItem != null || currentIngredients == recipeDimension)
            {
                itCanInteract += 1;
                base.SetHighLight(playerHeldItem);
            }
        }
    }
}
