/*
 * Runs a timed crafting table. Once recipeDimension ingredients of typeCrafted are placed, a
 * DoAction starts a craft lasting the crafted item's craftingDuration. Update then advances
 * progress by frame time while the starting player keeps this table as their closest object, and
 * further presses each add timeReduction. Progress fractions are credited to the acting player's
 * Alchemist stat. On completion forgeCraftingScore goes to the team, the result becomes ownedItem,
 * and a frozen copy of its realLook is shown until Get removes it. Looking away pauses the craft
 * but keeps progress, so a later DoAction resumes it.
 */
using UnityEngine;


public class CraftingTableStandNear : Interactable
{
    int shipIndex;
    public ButtonScript buttonManager;

    [SerializeField]
    int recipeDimension = 2;

    [SerializeField]
    int forgeCraftingScore = 100;

    [SerializeField]
    float timeReduction = 0.5f;

    [SerializeField] private ItemType typeCrafted;
    bool inProgress;
    float progress;
    public float currentIngredients;
    CraftingSystem craftingSystem;
    
    Progress progressScript;
    bool showHints;
    float time;
    float auxTime;
    int itCanInteract;

    public float timeForShowingTheHint = 3f;
    bool isShowingHint;

    GameObject playerUsing;
    PlayerVisionScript playerVision;
    PlayerController playerController;

    SoundManager soundManager;
    AudioSource craftingSound;

    float playerAnimSpeed;
    float spawnTime;

    CraftingTableEffects craftingTableEffects;
    public Transform itemSpawnPoint;
    GameObject shownObject;

    void Start()
    {
        ownedItem = null;
        spawnTime = 666;
        progress = 0;
        currentIngredients = 0;
        inProgress = false;
        craftingTableEffects = GetComponent<CraftingTableEffects>();
        craftingSystem = gameObject.GetComponent<CraftingSystem>();
        buttonManager = ButtonScript.instance;
        Transform shipTransform = transform.root;
        if (shipTransform.name == "ShipB")
            shipIndex = 1;
        else shipIndex = 0;
        progressScript = GetComponent<Progress>();
        soundManager = SoundManager.Instance;
        playerUsing = null;
        playerVision = null;

        // The tutorial scene always disables hints, whatever GameManager.showHints says.
        if (GameManager.Instance.currentGS == GameManager.GameState.tutorialscene)
            showHints = false;
        else showHints = GameManager.Instance.showHints;

        playerAnimSpeed = 1.0f;
    }

    /// <summary>
    /// spawnTime keeps its Start value until a craft begins with a DeliverableItem result.
    /// </summary>
    public float GetProgress()
    {
        return progress / spawnTime;
    }

    /// <summary>
    /// Placing is refused while a finished result sits on the table, which is the state of zero
    /// ingredients with ownedItem set. The result must be taken first.
    /// </summary>
    public override bool Place(Item given)
    {
        if (given.GetItemType() == typeCrafted)
        {
            //check if it has ingredient in it
            //if not, continue
            if (currentIngredients == 0 && ownedItem != null)
                return false;
            if (currentIngredients < recipeDimension)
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
        }

        return false;
    }

    /// <summary>
    /// A press during a craft speeds it up, and a press on a full, idle table starts it.
    /// </summary>
    public override bool DoAction(GameObject player)
    {
        if (inProgress)
        {
            //Instantiate Particles
            craftingTableEffects.SpawnParticles();
            // Only the remaining share is credited near the end. With spawnTime 4, progress 3.8
            // and timeReduction 0.5, the credit is 0.2 / 4 = 0.05 rather than 0.125.
            if (spawnTime - progress >= timeReduction)
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Alchemist, player.GetComponent<PlayerController>().playerNumber, timeReduction / spawnTime);
            }
            else
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Alchemist, player.GetComponent<PlayerController>().playerNumber, (spawnTime - progress) / spawnTime);
            }
            progress += timeReduction;
            // Each extra press raises the animation speed by 1 on the controller saved when the
            // craft started, not necessarily the presser's.
            playerAnimSpeed += 1f;
            playerController.TurnCraftingAnimation(true, playerAnimSpeed);
        }
        // This branch sits after the speed-up branch and sets inProgress only at its end, so the
        // starting press does not also add timeReduction.
        if (currentIngredients == recipeDimension && !inProgress)
        {
            craftingSound = soundManager.PlaySoundAtGameObject("Crafting2", this.gameObject, true);
            playerUsing = player;
            playerVision = player.GetComponentInChildren<PlayerVisionScript>();
            playerController = player.GetComponent<PlayerController>();
            playerController.TurnCraftingAnimation(true, playerAnimSpeed);
            DeliverableItem deliverableItem = craftingSystem.GetCraftedItem() as DeliverableItem;

            // When the crafted item is not a DeliverableItem, spawnTime keeps its previous value
            // and SetColor receives null.
            if (deliverableItem != null)
            {
                spawnTime = craftingSystem.GetCraftedItem().craftingDuration;
            }

            craftingTableEffects.SetColor(deliverableItem);
            craftingTableEffects.SpawnParticles();

            inProgress = true;
            ResetHints();

            return true;
        }
        return false;
    }

    private void Update()
    {
        if (showHints)
        {
            CheckInterectionForTime();
        }
        progressScript.SetSliderValue(GetProgress());

        // If the player's closest object is not this table, the craft pauses. The sound and
        // animation stop, but progress and ingredients stay.
        if (playerUsing != null)
        {

            if (playerVision.GetClosestObject() == null)
            {
                inProgress = false;
                playerUsing = null;
                StopSound();
                playerAnimSpeed = 1.0f;
                playerController.TurnCraftingAnimation(false, playerAnimSpeed);
                ResetHints();
            }
            else if (transform != playerVision.GetClosestObject().transform)
            {
                inProgress = false;
                playerUsing = null;
                StopSound();
                playerAnimSpeed = 1.0f;
                playerController.TurnCraftingAnimation(false, playerAnimSpeed);
                ResetHints();
            }

        }
        else if (currentIngredients == 2)
        {
            ShowHint();
            progressScript.SetSliderValue(0);
        }
        else if (itCanInteract == 0)
        {
            ResetHints();
        }

        // Progress grows by frame time. With spawnTime 4 at 60 frames per second, each frame
        // credits about 0.0042 to the stat.
        if (inProgress)
        {
            if(spawnTime - progress >= Time.deltaTime)
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Alchemist, playerController.playerNumber, Time.deltaTime / spawnTime);
            }
            else
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Alchemist, playerController.playerNumber, (spawnTime - progress) / spawnTime);
            }
            progress += Time.deltaTime;
        }
        // Completion is checked every frame, including frames where no craft is running.
        if (progress >= spawnTime)
        {
            ResetHints();
            GameManager.Instance.teamScore[shipIndex][(int)GameManager.ScoreType.forge] += forgeCraftingScore;

            StopSound();
            progress = 0;
            currentIngredients = 0;
            inProgress = false;
            playerUsing = null;
            playerAnimSpeed = 1.0f;
            playerController.TurnCraftingAnimation(false, playerAnimSpeed);
            ownedItem = craftingSystem.Craft();
            craftingTableEffects.SetColor(null);

            // The copy is parented to the table. Its RealItem is disabled and its Rigidbody made
            // kinematic, so it stays put as a display at itemSpawnPoint.
            shownObject = Instantiate(ownedItem.realLook, itemSpawnPoint.position, Quaternion.identity, gameObject.transform);
            shownObject.GetComponent<RealItem>().enabled = false;
            shownObject.GetComponent<Rigidbody>().isKinematic = true;

            buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabX);
        }
    }

    /// <summary>
    /// With zero ingredients, returns the finished item, destroys its display copy and refreshes
    /// the button. With one ingredient, it returns Craft() and drops the count. Otherwise it
    /// returns null.
    /// </summary>
    public override Item Get()
    {
        if (currentIngredients == 0)
        {
            Item item = ownedItem;
            ownedItem = null;

            if (item != null)
            {
                Destroy(shownObject);
                buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
            }

            return item;
        }
        else if (currentIngredients == 1)
        {
            Item craftedItem = craftingSystem.Craft();
            ownedItem = null;
            currentIngredients--;
            return craftedItem;
        }
        return null;
    }

    public override void SetHighLight(Item playerHeldItem)
    {
        if (playerHeldItem != null)
        {
            if (playerHeldItem.GetItemType() == typeCrafted && currentIngredients < recipeDimension)
            {
                itCanInteract += 1;
                base.SetHighLight(playerHeldItem);
            }
        }
        if (playerHeldItem == null)
        {
            // An empty hand highlights a table holding an item or a full recipe only while no
            // craft is part-way through.
            if ((ownedItem != null || currentIngredients == recipeDimension) && (progress >= spawnTime || progress == 0))
            {
                itCanInteract += 1;
                base.SetHighLight(playerHeldItem);
            }
        }
        // A full table with some progress also highlights, so a paused craft can be resumed. Both
        // checks can pass at once and add 2.
        if(playerHeldItem == null && currentIngredients == recipeDimension && progress > 0)
        {
            itCanInteract += 1;
            base.SetHighLight(playerHeldItem);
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

    private void ShowHint()
    {
        if (currentIngredients == 2)
        {
            GetComponent<Progress>().ShowButton(1);
        }
        else
        {
            GetComponent<Progress>().ShowButton(0);
        }
    }

    /// <summary>
    /// This uses the same 0.2 second window logic: fewer than 9 highlight calls per window reset
    /// the hint, and more keep time running toward timeForShowingTheHint.
    /// </summary>
    private void CheckInterectionForTime()
    {
        if (time > timeForShowingTheHint && !isShowingHint)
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
                    itCanInteract = 1;
                    auxTime = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Stops the source returned when the craft started.
    /// </summary>
    private void StopSound()
    {
        soundManager.StopSoundAtAudioSource(craftingSound, 0f);
    }
}
