/*
 * Builds one recipe-tile container per preset difficulty at Start and switches between them when
 * ChangeDifficulty is called. ChangeDifficulty also stores the chosen difficulty in GameManager,
 * toggles the advanced-shots and events objects, and shows the matching round time. Easy lists
 * only Semi items, Medium adds items whose first quantity is 2, and Hard lists every item. Custom
 * reuses the Easy tiles plus the customLoadout panel.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class Difficulties : MonoBehaviour
{
    public RecipesMenu recipeMenuScript;
    public GameObject advancedShots;
    public GameObject events;
    /// <summary>
    /// This field hides UnityEngine.Time inside this class, so Time here always means this
    /// GameObject.
    /// </summary>
    public GameObject Time;
    public GameObject emptyRecipe;
    private List<Item> availableShots;
    public GameObject placeForShots;
    public GameObject emptyLoadout;
    /// <summary>
    /// Index 0 is Easy, 1 Medium, 2 Hard; filled in Start, and ChangeDifficulty needs all three to
    /// exist.
    /// </summary>
    private GameObject[] shotsForEachDifficulty = new GameObject[3];
    public GameObject customLoadout;
    public GameObject playButton;
    /// <summary>
    /// Entries 0 to 3 hold the round time for Easy, Medium, Hard and Custom.
    /// </summary>
    public string[] RoundTime = new string[4];

    // Use this for initialization
    void Start()
    {
        // Reads the items list of recipeMenuScript; it is not copied.
        availableShots = recipeMenuScript.items;
        // Each pass clones the emptyLoadout template, parents it to placeForShots and fills it
        // through ShowRecipe with the same index.
        for (int i = 0; i < 3; ++i)
        {
            //instantiate an empty loadout
            shotsForEachDifficulty[i] = Instantiate(emptyLoadout, emptyLoadout.transform.position, emptyLoadout.transform.rotation);
            //set it's parent as the place for the recipes
            shotsForEachDifficulty[i].transform.SetParent(placeForShots.transform);
            //show it's recipes
            ShowRecipe(i);
        }
           
    }

    public void ChangeDifficulty(string s)
    {
        // Everything is hidden first so only the chosen set stays visible; an unmatched string
        // leaves all of it hidden and the difficulty unchanged.
        customLoadout.SetActive(false);
        for (int i = 0; i < 3; ++i)
        {
            shotsForEachDifficulty[i].SetActive(false);
           
        }
        switch (s) {
            case "Easy":
                GameManager.Instance.currentDifficulty = GameDifficulties.easy;
                advancedShots.SetActive(false);
                events.SetActive(false);
                Time.GetComponent<Text>().text = RoundTime[0];
                shotsForEachDifficulty[0].SetActive(true);
                break;
            case "Medium":
                GameManager.Instance.currentDifficulty = GameDifficulties.medium;
                advancedShots.SetActive(true);
                events.SetActive(true);
                Time.GetComponent<Text>().text = RoundTime[1];
                shotsForEachDifficulty[1].SetActive(true);
                break;
            case "Hard":
                GameManager.Instance.currentDifficulty = GameDifficulties.hard;
                advancedShots.SetActive(true);
                events.SetActive(true);
                Time.GetComponent<Text>().text = RoundTime[2];
                shotsForEachDifficulty[2].SetActive(true);
                break;
            case "Custom":
                GameManager.Instance.currentDifficulty = GameDifficulties.custom;
                advancedShots.SetActive(true);
                events.SetActive(true);
                Time.GetComponent<Text>().text = RoundTime[3];
                // Custom has no container of its own and shows the Easy tiles.
                shotsForEachDifficulty[0].SetActive(true);
                customLoadout.SetActive(true);
                break;
        }
        
    }


    /// <summary>
    /// Takes 0, 1 or 2 and fills the matching container; any other value adds nothing.
    /// </summary>
    public void ShowRecipe(int difficulty)
    {
        GameObject recipe;
        // Base tile scale, enlarged by 1.2 for Easy and 1.1 for Medium so the shorter lists use
        // bigger tiles.
        Vector3 scale = new Vector3(0.75f, 0.6f, 0.5f);
        int i = 0;
        switch (difficulty)
        {
            case 0: //easy recipes
                foreach (Item item in availableShots)
                {
                    //show only semi recipes
                    if (item.GetItemType() == ItemType.Semi)
                    {
                        // Tiles stack downward 125 units apart from the template position offset
                        // by (1500, 800); the third tile, i = 2, lands 550 above the template.
                        recipe = Instantiate(emptyRecipe, emptyRecipe.transform.position + new Vector3(1500, 800 - i * 125.0f, 0), emptyRecipe.transform.rotation);
                        // A first quantity of 2 means one ingredient used twice, so its icon fills
                        // both slots; otherwise the first two ingredients are shown.
                        if(item.quantities[0] == 2) recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                        else recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[1].icon);
                        recipe.GetComponent<RectTransform>().localScale = scale * 1.2f;
                        recipe.transform.SetParent(shotsForEachDifficulty[0].transform);
                        ++i;
                    }
                }
                break;
            case 1: //medium
                    // Medium keeps Semi items plus any item whose first ingredient is doubled.
                    foreach (Item item in availableShots)
                    {
                    //show semi recipes and recipes with a doubled ingredient
                    if (item.GetItemType() == ItemType.Semi || item.quantities[0] == 2)
                    {
                        // Spacing shrinks to 100 because Medium lists more tiles.
                        recipe = Instantiate(emptyRecipe, emptyRecipe.transform.position + new Vector3(1500, 800 - i * 100.0f, 0), emptyRecipe.transform.rotation);
                            if (item.quantities[0] == 2) recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                            else recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[1].icon);
                            recipe.GetComponent<RectTransform>().localScale = scale * 1.1f;
                            recipe.transform.SetParent(shotsForEachDifficulty[1].transform);
                            ++i;
                        }
                    }
                    break;
            case 2: //hard
                foreach (Item item in availableShots)
                {
                    // Hard shows every item 65 units apart at the base scale.
                    recipe = Instantiate(emptyRecipe, emptyRecipe.transform.position + new Vector3(1500, 800 - i * 65.0f, 0), emptyRecipe.transform.rotation);
                    if (item.quantities[0] == 2) recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                    else recipe.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[1].icon);
                    recipe.GetComponent<RectTransform>().localScale = scale;
                    recipe.transform.SetParent(shotsForEachDifficulty[2].transform);
                    ++i;
                    
                }
                break;
        }
    }
}
