/*
 * Sets a recipe tile's three image slots together: the crafted result and its two ingredients.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecipeTileScript : MonoBehaviour
{
    public Image finalIcon;
    public Image ingIcon1;
    public Image ingIcon2;

    public void SetIcons(Sprite final, Sprite ing1, Sprite ing2)
    {
        this.finalIcon.sprite = final;
        ingIcon1.sprite = ing1;
        ingIcon2.sprite = ing2;
    }

}
