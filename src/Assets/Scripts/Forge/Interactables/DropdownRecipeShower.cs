/*
 * Shows or hides a recipe panel, the furnace panel or the crafting panel depending on onForge, by
 * flipping the Animator bool "start" when either player on this ship presses the matching input.
 * Update searches the ship root for PlayerController children every frame to find which player
 * numbers to listen to. DeleteItems clears the panel, and UpdateItems adds one tile per available
 * recipe with its icon and up to two ingredient icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropdownRecipeShower : MonoBehaviour
{
    private int shipIndex;
    private ButtonScript buttonManager;

    [SerializeField] private bool onForge;
    [SerializeField] private GameObject recipePrefab;
    [SerializeField] private RectTransform targetPanel;

    private int player1;
    private int player2;
 
    [SerializeField] private bool isShowing = true;
    private Animator animator;

    private void Start()
    {
        PlayerController[] scripts = transform.root.GetComponentsInChildren<PlayerController>();
        buttonManager = ButtonScript.instance;
        Transform parent = transform.root;
        shipIndex = parent.name == "ShipB" ? 1 : 0;
        animator = targetPanel.GetComponent<Animator>();
        isShowing = true;
        // The panel starts in its shown state.
        animator.SetBool("start", isShowing);
    }

    private void Update()
    {
        PlayerController[] scripts = transform.root.GetComponentsInChildren<PlayerController>();
        // With two players each keeps their own number; with one, both slots use it; with none,
        // player 1 is used.
        if (scripts.Length == 2)
        {
            player1 = scripts[0].playerNumber;
            player2 = scripts[1].playerNumber;
        }
        else
        {
            player1 = scripts.Length == 1 ? scripts[0].playerNumber : 1;
            player2 = player1;
        }

        if (onForge)
        {
            if (InputManager.ShowFurnace(player1) || InputManager.ShowFurnace(player2))
            {
                buttonManager.Check(shipIndex, targetPanel.gameObject, buttonManager.PrefabLB );
                isShowing = !isShowing;
                animator.SetBool("start", isShowing);
                Debug.Log("Show furnace " + player1);
            }
        }
        else
        {
            if (InputManager.ShowCrafting(player1) || InputManager.ShowCrafting(player2))
            {
                buttonManager.Check(shipIndex, targetPanel.gameObject, buttonManager.PrefabRB);
                isShowing = !isShowing;
                animator.SetBool("start", isShowing);
                Debug.Log("Show crafting " + player1);
            }
        }
        
    }

    public void DeleteItems()
    {
        // Destroy takes effect at the end of the frame, so old tiles are still children if
        // UpdateItems runs in the same frame.
        foreach (Transform child in targetPanel)
        {
            Destroy(child.gameObject);
        }
    }

    public void UpdateItems(Dictionary<Item, int> ingredients, List<Item> availableRecipes)
    {
        foreach (Item entry in availableRecipes)
        {
            GameObject currentRecipe = Instantiate(recipePrefab, targetPanel);
            // Each ingredient is repeated by its quantity, so one ingredient with quantity 2 fills
            // both slots; total quantities must not exceed 2 or the array index throws.
            Sprite[] sprites = new Sprite[2];
            int count = 0;
            for (int i = 0; i < entry.ingredients.Count; i++)
            {
                for (int j = 0; j < entry.quantities[i]; j++)
                {
                    sprites[count] = entry.ingredients[i].icon;
                    count++;
                }
            }
            // An unfilled slot is passed as null.
            currentRecipe.GetComponent<RecipeTileScript>().SetIcons(entry.icon, sprites[0], sprites[1]);
        }
    }

    public bool isCrafting()
    {
        return !onForge;
    }

}
