/*
 * Runs a capacity-limited crafting bench that narrows a recipe list as ingredient items are added
 * and returns the matching recipe item when crafted. AddItem first tries each item on the scratch
 * copies auxIngredients and auxRecipes, and commits it to ingredients and availableRecipes only if
 * some recipe still fits. Craft and Reset restore both recipe lists from the editor-set recipes.
 * UnityEvents report start, finish and every change, passing the live dictionary and list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class CraftingEvent : UnityEvent { }

[System.Serializable]
public class CraftingIngredientsModifiedEvent : UnityEvent<Dictionary<Item, int>, List<Item>> { }

public class CraftingSystem : MonoBehaviour
{
    // Editor
    public List<Item> recipes;
    /// <summary>
    /// Upper bound on ingredient units, counted with repeats, so the default of 2 allows two of the
    /// same item or one each of two items.
    /// </summary>
    public int capacity = 2;

    // Private
    Dictionary<Item, int> ingredients;
    List<Item> availableRecipes;
    /// <summary>
    /// Scratch copies used to test an addition before it is committed, so a rejected item leaves
    /// ingredients and availableRecipes untouched.
    /// </summary>
    Dictionary<Item, int> auxIngredients;
    List<Item> auxRecipes;
    /// <summary>
    /// Sum of all counts in ingredients; zero means the bench is empty.
    /// </summary>
    int totalIngredients;

    // Events
    [SerializeField]
    CraftingEvent onCraftingStarted = new CraftingEvent();

    [SerializeField]
    CraftingEvent onCraftingFinished = new CraftingEvent();

    [SerializeField]
    CraftingIngredientsModifiedEvent onIngredientAdded = new CraftingIngredientsModifiedEvent();

    void Start()
    {
        ingredients = new Dictionary<Item, int>();
        availableRecipes = new List<Item>(recipes);
        auxIngredients = new Dictionary<Item, int>();
        auxRecipes = new List<Item>(recipes);
        totalIngredients = 0;
        // Lets listeners draw the empty starting state.
        OnCraftingIngredientAdded();
    }

    // Returns true if the ingredient was added
    public virtual bool AddItem(Item i)
    {
        if (capacity <= totalIngredients)
            return false;

        // The start event fires on the first add attempt, before the item is checked against
        // recipes.
        if (totalIngredients == 0)
            OnCraftingStarted();

        // Add the ingredient to the auxIngredients
        int value;
        if (ingredients.TryGetValue(i, out value))
        {
            auxIngredients[i] += 1;
            FilterAuxRecipes(i, false);

            // An empty auxRecipes means no recipe can use one more of this item, so the scratch
            // copies are rolled back to the committed state.
            if (auxRecipes.Count != 0)
            {
                ingredients[i] += 1;
                FilterRecipes(i, false);
            }
            else
            {
                auxIngredients[i] -= 1;
                if (auxIngredients[i] == 0)
                    auxIngredients.Remove(i);
                // The scratch list is rebuilt from availableRecipes because FilterAuxRecipes
                // replaced it with a narrower list.
                auxRecipes.Clear();
                auxRecipes.AddRange(availableRecipes);
                return false;
            }
        }
        else
        {
            auxIngredients.Add(i, 1);
            FilterAuxRecipes(i);

            if (auxRecipes.Count != 0)
            {
                ingredients.Add(i, 1);
                FilterRecipes(i);
            }
            else
            {
                auxIngredients[i] -= 1;
                if (auxIngredients[i] == 0)
                    auxIngredients.Remove(i);
                auxRecipes.Clear();
                auxRecipes.AddRange(availableRecipes);
                return false;
            }
        }

        totalIngredients++;

        OnCraftingIngredientAdded();
        return true;
    }

    public virtual Item Craft()
    {
        int value = 0;
        // A single ingredient crafts into itself: that item is returned and no recipe is searched.
        if (totalIngredients == 1)
        {
            Item i = ingredients.First().Key;
            Reset();
            OnCraftingFinished();
            OnCraftingIngredientAdded();
            Reset();
            return i;
        }

        // A recipe matches only if every listed ingredient is present at exactly its quantity;
        // filtering ensures no added item lies outside the recipe. With a recipe needing 2 wood
        // and 1 stone, holding 1 wood fails.
        foreach (var recipe in availableRecipes)
        {
            bool found = true;
            for (int i = 0; i < recipe.ingredients.Count; i++)
            {
                if (!ingredients.TryGetValue(recipe.ingredients[i], out value) || value != recipe.quantities[i])
                {
                    found = false;
                    break;
                }
            }
            if (found)
            {
                // Here Reset runs before the finish event, while the no-match path below fires the
                // event first, so listeners see different state.
                Reset();
                OnCraftingFinished();
                return recipe;
            }
        }
        OnCraftingFinished();
        Reset();
        return null;

    }
    public Item GetCraftedItem()
    {
        // Previews the result without resetting; unlike Craft, a single ingredient yields null.
        if (totalIngredients == 1)
        {
            return null;
        }

        int value = 0;
        foreach (var recipe in availableRecipes)
        {
            bool found = true;
            for (int i = 0; i < recipe.ingredients.Count; i++)
            {
                if (!ingredients.TryGetValue(recipe.ingredients[i], out value) || value != recipe.quantities[i])
                {
                    found = false;
                    break;
                }
            }
            if (found)
            {
                return recipe;
            }
        }
        return null;

    }

    void FilterRecipes(Item i, bool isNew = true)
    {
        if (isNew) availableRecipes = availableRecipes.Where(item => item.ingredients.Contains(i)).ToList();
        // Drops recipes needing fewer of i than now held; a recipe needing 2 wood survives the
        // second wood (2 >= 2) but not a third (2 >= 3). IndexOf is valid because earlier
        // filtering kept only recipes containing i.
        availableRecipes = availableRecipes.Where(item => item.quantities[item.ingredients.IndexOf(i)] >= ingredients[i]).ToList();
    }

    void FilterAuxRecipes(Item i, bool isNew = true)
    {
        if (isNew) auxRecipes = auxRecipes.Where(item => item.ingredients.Contains(i)).ToList();
        auxRecipes = auxRecipes.Where(item => item.quantities[item.ingredients.IndexOf(i)] >= auxIngredients[i]).ToList();
    }

    public void Reset()
    {
        totalIngredients = 0;
        ingredients.Clear();
        auxIngredients.Clear();
        availableRecipes.Clear();
        availableRecipes.AddRange(recipes);
        auxRecipes.Clear();
        auxRecipes.AddRange(recipes);
        // Notifies listeners so they show the cleared bench.
        OnCraftingIngredientAdded();
    }

    public Dictionary<Item, int> GetIngredients()
    {
        // Returns the live dictionary, so changes made by callers alter the bench state.
        return ingredients;
    }

    public void AddStartCraftingListener(UnityAction action)
    {
        onCraftingStarted.AddListener(action);
    }

    public void AddStopCraftingListener(UnityAction action)
    {
        onCraftingFinished.AddListener(action);
    }

    public void AddCraftingIngredientListener(UnityAction<Dictionary<Item, int>, List<Item>> action)
    {
        onIngredientAdded.AddListener(action);
    }

    void OnCraftingStarted()
    {
        onCraftingStarted.Invoke();
    }

    void OnCraftingFinished()
    {
        onCraftingFinished.Invoke();
    }

    void OnCraftingIngredientAdded()
    {
        onIngredientAdded.Invoke(ingredients, availableRecipes);
    }
}
