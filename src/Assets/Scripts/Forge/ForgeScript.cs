/*
 * A forge station that takes recipeDimension items of typeCrafted, crafts once every slot is
 * filled and then holds the product until someone takes it. If the product is left too long, the
 * forge overheats, sets fire to nearby ship tiles and costs the team score. Place passes each
 * ingredient to CraftingSystem and calls DoAction on the last one, which starts a timer that
 * Update advances up to spawnTime. Update then awards score, stores the crafted item and starts
 * counting destroyProgress. SetHighLight and CheckInterectionForTime work together to decide when
 * a button hint appears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForgeScript : Interactable
{
    /// <summary>
    /// 1 when the root object is named ShipB, otherwise 0; used to index teamScore and the
    /// ButtonScript calls.
    /// </summary>
    private int shipIndex;

    public ButtonScript buttonManager;

    [SerializeField]
    private ItemType typeCrafted;

    private bool inProgress;

    private float progress;
    private float destroyProgress;
    [SerializeField]
    private float destroyTime = 3;
    [SerializeField]
    private int recipeDimension = 2;
    [SerializeField]
    private int forgeCraftingScore = 100;

    public float currentIngredients;
    private CraftingSystem craftingSystem;
    private Progress progressScript;
    private WarningSign warningSignScript;

    private bool showHints;
    private float time;
    private float auxTime;
    /// <summary>
    /// Incremented by each qualifying SetHighLight call; CheckInterectionForTime reads it and
    /// resets it in 0.2 s windows.
    /// </summary>
    private int itCanInteract;
    private bool isShowingHint;
    public float timeForShowingTheHint = 3.0f;

    public ShipTile currentTile;
    public ShipTileManager tileManager;

    [SerializeField] private AreaTypes fireAoe = AreaTypes.Furnance;

    //sound stuff
    private SoundManager soundManager;
    private AudioSource craftingSound;


    #region VISUALS

    [Tooltip("Stats for visuals here. Adjust to look good.")]
    //FIRE
    [SerializeField] private ParticleSystem fireParticles;
    [SerializeField] private float fireEmisionOff;
    [SerializeField] private float fireEmissionOn;
    private ParticleSystem.EmissionModule fireEM;

    [SerializeField] private Light fireLight;
    [SerializeField] private float lightIntensityOff;
    [SerializeField] private float lightIntensityOn;

    //SMOKE
    [SerializeField] private ParticleSystem smokeParticles;
    [SerializeField] private float smokeEmisionOff;
    [SerializeField] private float smokeEmissionOn;
    private ParticleSystem.EmissionModule smokeEM;

    //Overheating
    [Header("Overheat particles settings")]
    [SerializeField] private ParticleType forgeOverheatParticlesType;
    [SerializeField] private Transform overheatParticlesLocation;
    [SerializeField] private Color normalColor;
    [SerializeField] private Color overheatedColor;
    [SerializeField] private MeshRenderer furnaceRenderer;
    [SerializeField] private float coolOffTime = 3; // 3 seconds
    private float currentCoolOff;

    private bool visualsActive;

    #endregion

    /// <summary>
    /// Starts at the placeholder 666 and is replaced by the recipe's craftingDuration when the last
    /// ingredient goes in.
    /// </summary>
    private float spawnTime;

    public float GetProgress()
    {
        // Slider ratio: for example, progress 1.5 with spawnTime 3 gives 0.5.
        return progress / spawnTime;
    }
    public float GetDestroyProgress()
    {
        return destroyProgress / destroyTime;
    }

    public override bool Place(Item given)
    {
        if (given.GetItemType() == typeCrafted && currentIngredients < recipeDimension)
        {
            // A first ingredient is refused while a finished product still sits in the forge, so
            // the product is not overwritten.
            if (currentIngredients == 0 && ownedItem != null) return false;
            var added = craftingSystem.AddItem(given);
            if (added)
            {
                buttonManager.Check(shipIndex, gameObject, buttonManager.PrefabA);
                ownedItem = given;
                currentIngredients++;
                ResetHints();
                // Filling the last slot takes the duration from the recipe and starts crafting at
                // once, with no player needed; if no recipe matches, spawnTime keeps its previous
                // value.
                if (currentIngredients == recipeDimension)
                {
                    if (craftingSystem.GetCraftedItem() != null) spawnTime = craftingSystem.GetCraftedItem().craftingDuration;
                    DoAction(null);
                }
                return true;
            }
            return false;
        }
        return false;
    }

    public override bool DoAction(GameObject player)
    {
        // Crafting starts only once per batch; further calls during crafting return false.
        if (currentIngredients == recipeDimension && !inProgress)
        {
            // The looping sound's AudioSource is kept so Update can stop it when crafting
            // finishes.
            craftingSound = soundManager.PlaySoundAtGameObject("Forge", gameObject, true);
            inProgress = true;
            ResetHints();
            return true;
        }
        return false;
    }

    private void Start()
    {
        ownedItem = null;
        spawnTime = 666f;
        progress = 0;
        destroyProgress = 0;
        currentIngredients = 0;
        inProgress = false;
        craftingSystem = GetComponent<CraftingSystem>();
        buttonManager = ButtonScript.instance;
        Transform parent = transform.root;
        // The ship is identified by the root object's name.
        shipIndex = parent.name == "ShipB" ? 1 : 0;
        progressScript = GetComponent<Progress>();
        warningSignScript = GetComponent<WarningSign>();
        currentTile = GetCurrentTile();
        tileManager = currentTile.GetComponentInParent<ShipTileManager>();

        if (GameManager.Instance.currentGS == GameManager.GameState.tutorialscene)
        {
            showHints = false;
        }
        else
        {
            showHints = GameManager.Instance.showHints;
        }

        //VISUALS
        soundManager = SoundManager.Instance;
        visualsActive = true;
        fireEM = fireParticles.emission;
        // Emission is enabled once here; TurnOnVisuals and TurnOffVisuals only change the rates.
        fireEM.enabled = true; //enable emission module
        smokeEM = smokeParticles.emission;
        smokeEM.enabled = true;

        // visualsActive was set to true above, so this call really applies the off values.
        TurnOffVisuals();
    }

    private void Update()
    {
        // Fire and smoke stay on while crafting is timing or an overheat is building.
        if (progress == 0 && destroyProgress == 0)
        {
            TurnOffVisuals();
        }
        else TurnOnVisuals();

        if (showHints) CheckInterectionForTime();

        progressScript.SetSliderValue(GetProgress());
        warningSignScript.SetValue(GetDestroyProgress());

        if (inProgress)
        {
            progress += Time.deltaTime;
        }
        if (progress >= spawnTime)
        {
            // On completion, score is added, counters reset and Craft's result becomes the held
            // product, which starts the overheat timer.
            ButtonScript.instance.ForgeDone(shipIndex);
            GameManager.Instance.teamScore[shipIndex][(int) GameManager.ScoreType.forge] += forgeCraftingScore;
            soundManager.StopSoundAtAudioSource(craftingSound);
            progress = 0;
            currentIngredients = 0;
            inProgress = false;
            ownedItem = craftingSystem.Craft();
            currentCoolOff = 0;
            buttonManager.Check(shipIndex, gameObject, buttonManager.PrefabX);
            warningSignScript.StartAnimation();
        }

        //destroy when is full
        if (ownedItem != null && currentIngredients == 0)
        {
            // The furnace tint moves toward overheatedColor as the product waits; with destroyTime
            // 3, after 1.5 s it is halfway.
            destroyProgress += Time.deltaTime;
            furnaceRenderer.materials[0].color = Color.Lerp(normalColor, overheatedColor, destroyProgress / destroyTime);
        }

        if (destroyProgress >= destroyTime && TutorialManager.Instance.tutorial)
        {
            // In the tutorial the timer wraps back to zero with no penalty.
            destroyProgress = 0;
        }

        if(destroyProgress >= destroyTime && !TutorialManager.Instance.tutorial)
        {
            // The penalty equals the score given for crafting.
            GameManager.Instance.teamScore[shipIndex][(int) GameManager.ScoreType.forge] -= forgeCraftingScore;
            destroyProgress = 0;
            currentCoolOff = coolOffTime;
            // The tile under the forge is found again by raycast here rather than reusing the one
            // cached in Start.
            currentTile = GetCurrentTile();
            tileManager = currentTile.GetComponentInParent<ShipTileManager>();
            List<ShipTile> fireTiles = tileManager.GetAreaOfEffect(
                currentTile.row, currentTile.column, false, fireAoe);
            foreach (ShipTile tile in fireTiles)
            {
                int row = tile.row;
                int col = tile.column;
                // Each tile in the fireAoe area around the forge's row and column becomes a fire
                // tile marked as friendly fire.
                tileManager.RefreshTile(row, col, Tiles.Fire);
                (tileManager.GetTile(row, col) as ShipTileFire).isFriendlyFire = true;
            }
            ParticleSystemManager.GetInstance().MakeParticles(forgeOverheatParticlesType, overheatParticlesLocation, 2f);
            soundManager.PlaySoundAtPoint("FurnaceExplosion", transform.position);
            // The held product is lost in the explosion.
            ownedItem = null;
        }
        if (currentCoolOff > 0)
        {
            currentCoolOff -= Time.deltaTime;
            // Clamped at zero so the last lerp lands exactly on normalColor.
            currentCoolOff = Mathf.Max(currentCoolOff, 0);
            furnaceRenderer.materials[0].color = Color.Lerp(normalColor, overheatedColor, currentCoolOff / coolOffTime);
        }
    }

    public override Item Get()
    {
        // With no ingredients this hands out the held product, or null, and clears the overheat
        // timer.
        if (currentIngredients == 0 )
        {
            Item result = ownedItem;
            ownedItem = null;
            destroyProgress = 0;
            if (result != null)
            {
                buttonManager.Check(shipIndex, gameObject, buttonManager.PrefabA);
            }
            return result;
        }
        if (currentIngredients == 1)
        {
            // With exactly one ingredient, this returns whatever Craft yields and empties the
            // slot; two or more ingredients give null.
            Item craftedItem = craftingSystem.Craft();
            ownedItem = null;
            currentIngredients--;
            return craftedItem;
        }
        return null;
    }

    public override void SetHighLight(Item playerHeldItem)
    {

        // Highlights when the player holds a matching ingredient and a slot is free.
        if (playerHeldItem != null && playerHeldItem.GetItemType() == typeCrafted && currentIngredients < recipeDimension)
        {
            itCanInteract++;
            base.SetHighLight(playerHeldItem);
        }
        if (playerHeldItem == null)
        {
            if (ownedItem != null || currentIngredients == recipeDimension)
            {
                // Empty-handed, highlight only when there is something to take or the forge is
                // full but not timing.
                if (progress >= spawnTime || progress == 0)
                {
                    itCanInteract++;
                    base.SetHighLight(playerHeldItem);
                }
            }
        }
    }
    
    private void ResetHints()
    {
        time = 0;
        itCanInteract = 0;
        auxTime = 0;
        isShowingHint = false;
        GetComponent<Progress>().UnShowButton();
    }

    private void ShowHint()
    {
        // Index 1 is shown with two ingredients loaded, index 0 otherwise; the sprites behind
        // these indexes belong to Progress.
        if (currentIngredients == 2) GetComponent<Progress>().ShowButton(1);
        else GetComponent<Progress>().ShowButton(0);
    }

    private void CheckInterectionForTime()
    {
        // The hint appears once highlighting has lasted longer than timeForShowingTheHint, 3 s by
        // default.
        if (time > timeForShowingTheHint && !isShowingHint)
        {
            ShowHint();
            isShowingHint = true;
        }

        if (itCanInteract > 0)
        {
            time += Time.deltaTime;
            auxTime += Time.deltaTime;
            if (auxTime > 0.2f)
            {
                // Each 0.2 s window needs the counter to reach 9 (about 45 highlight calls a
                // second), or all hint timing restarts; so the hint needs near-continuous
                // highlighting.
                if (itCanInteract < 9) ResetHints();
                else
                {
                    itCanInteract = 1;
                    auxTime = 0;
                }

            }
        }

    }
    
     private ShipTile GetCurrentTile()
     {

         // The ray starts 0.5 above the pivot and goes 10 units down, hitting only the ShipTile
         // layer.
         int mask = 1 << LayerMask.NameToLayer("ShipTile");
         RaycastHit hit;
         Vector3 thisPosition = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
         Physics.Raycast(thisPosition, Vector3.down, out hit, 10f, mask);

         ShipTile tile = hit.collider.gameObject.GetComponent<ShipTile>();
         if (tile == null)
             return null;
         return tile;
     }

    #region VISUAL EFFECTS
    private void TurnOnVisuals()
    {
        // The values are assigned only when the state changes, not every frame.
        if (!visualsActive)
        {
            fireEM.rateOverTime = fireEmissionOn;
            smokeEM.rateOverTime = smokeEmissionOn;
            fireLight.intensity = lightIntensityOn;
            visualsActive = true;
        }
    }

    private void TurnOffVisuals()
    {
        if (visualsActive)
        {
            fireEM.rateOverTime = fireEmisionOff;
            smokeEM.rateOverTime = smokeEmisionOff;
            fireLight.intensity = lightIntensityOff;
            visualsActive = false;
        }
    }

    #endregion
}
