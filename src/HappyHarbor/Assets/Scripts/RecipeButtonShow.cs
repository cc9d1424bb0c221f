/*
 * Recipe list button that asks the canvas's RecipesMenu to show its recipe on pointer hover and
 * while highlighted. SetInfo supplies the label and the recipe index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RecipeButtonShow : Selectable, IPointerEnterHandler
{
    public Text buttonText;
    private RecipesMenu recipeScript;
    private int index;
    BaseEventData m_BaseEvent;
    // Start is called before the first frame update
    void Start()
    {
        // Only the first Canvas found is checked. If it has no RecipesMenu, recipeScript stays
        // null.
        if (FindObjectOfType<Canvas>().GetComponent<RecipesMenu>() != null)
        {
            recipeScript = FindObjectOfType<Canvas>().GetComponent<RecipesMenu>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
            // Runs every frame, so the recipe is shown again for as long as the button stays
            // highlighted.
            if (IsHighlighted(m_BaseEvent))
            {
            recipeScript.ShowRecipe(index);
            }
     }
    public void OnPointerEnter(PointerEventData eventData)
    {
        recipeScript.ShowRecipe(index);
    }
    public void SetInfo(string s, int i)
    {
        buttonText.text = s;
        // This index is the one passed to ShowRecipe.
        index = i;
    }

}
