using UnityEngine;

public class RecipeInfoReferences : MonoBehaviour
{

	public GameObject emptyRecipe; //child with name "Recipe"

	public GameObject videoClipHolder; //child with name "RecipeVideo"

	public GameObject damageIndicator; //child with name "DamageIndicator"

    public GameObject craftedAtImage; //child with name "CraftedAt"

    public GameObject descriptionText;

    void Awake()
    {

        if (emptyRecipe == null || videoClipHolder == null || damageIndicator == null)
            Debug.Log("missing references in the RecipeInfo prefab");

        if (descriptionText == null || craftedAtImage == null)
            Debug.Log("missing references in the RecipeInfo prefab");

    }

}
