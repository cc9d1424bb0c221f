/*
 * Builds the recipe browser at startup by creating a button and a hidden info panel for every Semi
 * or Final item. It then activates each panel while the menu is shrunk to zero scale, so that
 * panel's video can preload. Each preload reports back through PreloadDone. When the number of
 * reports equals the number of clips, the menu is hidden and its scale is restored. After that,
 * ShowRecipe swaps which single panel is visible and playing. StartButtonAnimations and Update
 * slide the button column by easing its bottom padding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class RecipesMenu : MonoBehaviour
{

    /// <summary>
    /// Read in parallel with textForShots, inGameShotsVideos and shotsDamage: an item's position
    /// here, counting the items that get no panel, is the index used into those lists.
    /// </summary>
    public List<Item> items;
    [TextArea]
    public List<string> textForShots;

    public List<VideoClip> inGameShotsVideos;

    public Sprite damageIndicator;
    public Sprite emptyDamage;

    /// <summary>
    /// Panels are appended in creation order, so a position here equals the item index given to the
    /// buttons only when no earlier item was skipped.
    /// </summary>
    private List<GameObject> recipesPanel = new List<GameObject>();
    private List<string> recipes = new List<string>();

    public GameObject buttonsForRecipes;
    public GameObject recipeMenu;
    public GameObject recipeForgeButton;
    public GameObject recipeCraftingButton;
    public GameObject recipeForgeInfoPanel;
    public GameObject recipeCraftingInfoPanel;

    public List<Damage> shotsDamage;

    public int maxBottomPaddingForButtonsLayaout = 700;
    public int minBottomPaddingForButtonsLayaout = -100;
    public float timeForTransitions = 0.33f;
    public RecipesShower recipeShower;

    /// <summary>
    /// Seconds left in the padding animation. Any value at or below zero means idle, so the initial
    /// -1 keeps Update inert until StartButtonAnimations runs.
    /// </summary>
    private float actualTime = -1f;

    public Sprite[] imagesForCraftedPlace;

    /// <summary>
    /// Index of the panel currently shown; -1 means none, so the first ShowRecipe call has nothing
    /// to stop.
    /// </summary>
    private int lastIndex;
    private int preloadedVideos;

    private Vector3 initialScaleForRecipeMenu;
    // Use this for initialization
    void Start()
    {
        
        lastIndex = -1;
        int i = 0;
        foreach (Item item in items)
        {
            // Only Semi items (forge templates) and Final items (crafting templates) get a button
            // and a panel; i still advances for skipped items so it stays the index into the
            // parallel lists.
            if (item.GetItemType() == ItemType.Semi || item.GetItemType() == ItemType.Final)
            {
                if (item.GetItemType() == ItemType.Semi)
                {
                    InitButton(i, item.itemName, true);
                    InitRecipeInfo(item, i, true);
                }
                else
                {
                    InitButton(i, item.itemName, false);
                    InitRecipeInfo(item, i, false);
                }

                 recipes.Add(item.itemName);
                if(recipeShower != null)
                    recipeShower.InitRecipePanel(item, i);
            }
            i++;
        }
        preloadedVideos = 0;
        // The scale is saved and the menu is zeroed before activation, so the panels can be active
        // for preloading without being visible; PreloadDone restores this scale.
        initialScaleForRecipeMenu = recipeMenu.GetComponent<RectTransform>().localScale;
        recipeMenu.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 0);
        recipeMenu.SetActive(true);
        for (int j = 0; j < recipesPanel.Count; j++)
        {
            recipesPanel[j].SetActive(true);
            // PreloadDone hides recipesPanel at the index it receives, so j here is a panel
            // position rather than an item index.
            recipesPanel[j].GetComponent<RecipeInfoReferences>().videoClipHolder.GetComponent<PlayingVideo>().Preload(j);
        }
    }




    /// <summary>
    /// Hides and stops the previous panel only when a different one is requested, then shows and
    /// starts the new one. Repeating the current index does nothing, so its clip is not restarted.
    /// </summary>
    public void ShowRecipe(int index)
    {
        if (lastIndex != index && lastIndex != -1)
        {
            recipesPanel[lastIndex].GetComponent<RecipeInfoReferences>().videoClipHolder.GetComponent<PlayingVideo>().StopClip();
            recipesPanel[lastIndex].SetActive(false);
        }
        if (index != lastIndex)
        {
            recipesPanel[index].SetActive(true);
            recipesPanel[index].GetComponent<RecipeInfoReferences>().videoClipHolder.GetComponent<PlayingVideo>().StartClip();
            lastIndex = index;


        }
    }

    // Update is called once per frame
    void Update()
    {
        if (actualTime > 0)
        {
            // Linear blend from maximum to minimum padding as actualTime falls from
            // timeForTransitions to 0. With the defaults 700, -100 and 0.33 s, at 0.165 s left it
            // gives 700*0.5 + (-100)*0.5 = 300. The last frame with time above zero leaves the
            // padding slightly above the minimum.
            buttonsForRecipes.GetComponent<VerticalLayoutGroup>().padding.bottom = Mathf.RoundToInt(maxBottomPaddingForButtonsLayaout*actualTime/timeForTransitions + minBottomPaddingForButtonsLayaout*(timeForTransitions - actualTime) / timeForTransitions);
            // Forces the layout to be recomputed so the new padding moves the buttons in this same
            // frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(buttonsForRecipes.GetComponent<RectTransform>());
            actualTime -= Time.deltaTime;
        }
    }

    public void StartButtonAnimations()
    {
        // Jumps the padding to its maximum and starts the countdown that Update reads.
        buttonsForRecipes.GetComponent<VerticalLayoutGroup>().padding.bottom = maxBottomPaddingForButtonsLayaout;
        actualTime = timeForTransitions;
    }

    /// <summary>
    /// Clones the forge or crafting button template at the template's pose. It then parents the
    /// clone under the button column, whose VerticalLayoutGroup positions it, and hands it the item
    /// name and item index.
    /// </summary>
    private void InitButton(int index, string name, bool onForge)
    {
        GameObject recipeButton;
        if (onForge)
        {
            recipeButton = Instantiate(recipeForgeButton, recipeForgeButton.transform.position, recipeForgeButton.transform.rotation);
        }
        else
        {
            recipeButton = Instantiate(recipeCraftingButton, recipeCraftingButton.transform.position, recipeCraftingButton.transform.rotation);
        }
        recipeButton.transform.SetParent(buttonsForRecipes.transform);

        recipeButton.GetComponent<RecipeButtonShow>().SetInfo(name, index); 
    }

    /// <summary>
    /// Clones the matching panel template at an offset from it and names it after the item. It
    /// fills the panel's slots from the item and from the parallel lists at index, then stores the
    /// panel inactive.
    /// </summary>
    private void InitRecipeInfo(Item item, int index, bool onForge)
    {
        GameObject recipeInfo;
        if (onForge)
        {
            recipeInfo = Instantiate(recipeForgeInfoPanel, recipeForgeInfoPanel.transform.position + new Vector3(970, 600, 0), recipeForgeInfoPanel.transform.rotation);
        }
        else
        {
            recipeInfo = Instantiate(recipeCraftingInfoPanel, recipeCraftingInfoPanel.transform.position + new Vector3(970, 600, 0), recipeCraftingInfoPanel.transform.rotation);
        }
        recipeInfo.name = item.itemName;
        recipeInfo.transform.SetParent(recipeMenu.transform);
        RecipeInfoReferences referenes = recipeInfo.GetComponent<RecipeInfoReferences>();
        
        // The tile shows the result icon and two ingredient icons. A first quantity of 2 repeats
        // the first ingredient's icon, while quantities 1 and 1 show two different ingredients.
        // Any other combination leaves the tile untouched.
        if (item.quantities[0] == 2)
        {
            referenes.emptyRecipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
        }
        if (item.quantities[0] == 1 && item.quantities[1] == 1)
        {
            referenes.emptyRecipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[1].icon);
        }

        // The damage level sets how many of the three slots get the filled sprite; for example,
        // Medium fills two and leaves the third empty. Unlisted values leave the indicator as it
        // is.
        switch (shotsDamage[index])
        {
            case Damage.None:
                referenes.damageIndicator.GetComponent<RecipeTileScript>().SetIcons(emptyDamage, emptyDamage, emptyDamage);
                break;
            case Damage.Low:
                referenes.damageIndicator.GetComponent<RecipeTileScript>().SetIcons(damageIndicator, emptyDamage, emptyDamage);
                break;
            case Damage.Medium:
                referenes.damageIndicator.GetComponent<RecipeTileScript>().SetIcons(damageIndicator, damageIndicator, emptyDamage);
                break;
            case Damage.High:
                referenes.damageIndicator.GetComponent<RecipeTileScript>().SetIcons(damageIndicator, damageIndicator, damageIndicator);
                break;
            default:
                break;
        }

        referenes.videoClipHolder.GetComponent<VideoPlayer>().clip = inGameShotsVideos[index];

        // Semi items use the first crafted-place image and Final items use the second.
        if (item.GetItemType() == ItemType.Semi)
        {
            referenes.craftedAtImage.GetComponent<Image>().sprite = imagesForCraftedPlace[0];
        }
        else
        {
            referenes.craftedAtImage.GetComponent<Image>().sprite = imagesForCraftedPlace[1];
        }


        referenes.descriptionText.GetComponent<Text>().text = textForShots[index];
        
        // The panel starts inactive; Start reactivates every panel briefly for preloading.
        recipeInfo.SetActive(false);
        recipesPanel.Add(recipeInfo);
    }

    /// <summary>
    /// Counts each finished preload and hides that panel. The menu is only closed and rescaled once
    /// the count reaches the number of clips, so until then it stays active at zero scale.
    /// </summary>
    public void PreloadDone(int indexOfVideoDone)
    {
        preloadedVideos += 1;
        recipesPanel[indexOfVideoDone].SetActive(false);
        if(preloadedVideos == inGameShotsVideos.Count)
        {
            recipeMenu.SetActive(false);
            recipeMenu.GetComponent<RectTransform>().localScale = initialScaleForRecipeMenu;
        }
    }
}
