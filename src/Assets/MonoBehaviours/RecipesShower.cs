/*
 * Builds recipe display tiles for an item. Each call clones one tile prefab twice, sets both
 * clones' icons to the item and its ingredients, mirrors them horizontally and parents one under
 * each of the left and right panels. Forge tiles are used for semi items and crafting tiles for
 * all others. When the first quantity is 2, the first ingredient's icon fills both ingredient
 * slots.
 */
using UnityEngine;

public class RecipesShower : MonoBehaviour
{

    /// <summary>
    /// Each call to InitRecipePanel adds exactly one tile to each of these panels, so both panels
    /// grow in step.
    /// </summary>
    [SerializeField] private RectTransform leftPanel;
    [SerializeField] private RectTransform rightPanel;

    /// <summary>
    /// These prefabs are cloned on every call: the forge tile for semi items, the crafting tile for
    /// the rest.
    /// </summary>
    public GameObject recipeForgeTile, recipeCarftingTile;


    /// <summary>
    /// Needs item.quantities to have at least one element. item.ingredients needs one element when
    /// quantities[0] is 2 and two otherwise; a shorter list throws an index exception partway
    /// through.
    /// </summary>
    public void InitRecipePanel(Item item, int index)
    {
        // The negative x mirrors each tile horizontally while both axes shrink to 90 percent, so a
        // 100 by 40 tile shows as a flipped 90 by 36.
        Vector3 scale = new Vector3(-0.9f, 0.9f, 1f);

        if (item.GetItemType() == ItemType.Semi)
        {
            // When the first quantity is exactly 2, both ingredient slots get ingredients[0]. Any
            // other value, such as 1 or 3, takes the else branch, which also needs ingredients[1].
            if(item.quantities[0] == 2)
            {
                // The added vector is zero, so each clone starts at the prefab's own position and
                // rotation before it is reparented.
                GameObject newRecipeIem = Instantiate(recipeForgeTile, recipeForgeTile.transform.position + new Vector3(0, 0, 0 * 50), recipeForgeTile.transform.rotation);
                newRecipeIem.name = item.itemName;
                newRecipeIem.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                // The scale is set while the clone has no parent, so it holds in world space.
                newRecipeIem.GetComponent<RectTransform>().localScale = scale;
                // SetParent keeps world position, rotation and scale by default, so the tile keeps
                // the prefab's world placement. Its local scale is adjusted against the panel's
                // own scale.
                newRecipeIem.transform.SetParent(leftPanel.transform);

                GameObject newRecipeIem2 = Instantiate(recipeForgeTile, recipeForgeTile.transform.position + new Vector3(0, 0, 0 * 50), recipeForgeTile.transform.rotation);
                newRecipeIem2.name = item.itemName;
                newRecipeIem2.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                newRecipeIem2.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem2.transform.SetParent(rightPanel.transform);
            }
            else
            {
                GameObject newRecipeIem = Instantiate(recipeForgeTile, recipeForgeTile.transform.position + new Vector3(0, 0, 0 * 50), recipeForgeTile.transform.rotation);
                newRecipeIem.name = item.itemName;
                // ingredients[1] is passed before ingredients[0]. This reverses the list order in
                // the tile's ingredient slots, in both the forge and the crafting branches.
                newRecipeIem.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[1].icon, item.ingredients[0].icon);
                newRecipeIem.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem.transform.SetParent(leftPanel.transform);

                GameObject newRecipeIem2 = Instantiate(recipeForgeTile, recipeForgeTile.transform.position + new Vector3(0, 0, 0 * 50), recipeForgeTile.transform.rotation);
                newRecipeIem2.name = item.itemName;
                newRecipeIem2.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[1].icon, item.ingredients[0].icon);
                newRecipeIem2.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem2.transform.SetParent(rightPanel.transform);
            }
        }
        else
        {
            // The same quantity rule as the forge branch decides the icons here, but with the
            // crafting prefab.
            if (item.quantities[0] == 2)
            {
                GameObject newRecipeIem = Instantiate(recipeCarftingTile, recipeCarftingTile.transform.position + new Vector3(0, 0, 0 * 50), recipeCarftingTile.transform.rotation);
                newRecipeIem.name = item.itemName;
                newRecipeIem.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                newRecipeIem.GetComponent<RectTransform>().localScale = scale;
                // In the crafting branch the first clone goes under the right panel and the second
                // under the left, the reverse of the forge branch. Both clones are identical, so
                // each panel still gets the same tile.
                newRecipeIem.transform.SetParent(rightPanel.transform);

                GameObject newRecipeIem2 = Instantiate(recipeCarftingTile, recipeCarftingTile.transform.position + new Vector3(0, 0, 0 * 50), recipeCarftingTile.transform.rotation);
                newRecipeIem2.name = item.itemName;
                newRecipeIem2.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[0].icon, item.ingredients[0].icon);
                newRecipeIem2.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem2.transform.SetParent(leftPanel.transform);
            }
            else
            {
                GameObject newRecipeIem = Instantiate(recipeCarftingTile, recipeCarftingTile.transform.position + new Vector3(0, 0, 0 * 50), recipeCarftingTile.transform.rotation);
                newRecipeIem.name = item.itemName;
                newRecipeIem.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[1].icon, item.ingredients[0].icon);
                newRecipeIem.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem.transform.SetParent(rightPanel.transform);

                GameObject newRecipeIem2 = Instantiate(recipeCarftingTile, recipeCarftingTile.transform.position + new Vector3(0, 0, 0 * 50), recipeCarftingTile.transform.rotation);
                newRecipeIem2.name = item.itemName;
                newRecipeIem2.GetComponent<RecipeTileScript>().SetIcons(item.icon, item.ingredients[1].icon, item.ingredients[0].icon);
                newRecipeIem2.GetComponent<RectTransform>().localScale = scale;
                newRecipeIem2.transform.SetParent(leftPanel.transform);
            }
        }
    }
}
