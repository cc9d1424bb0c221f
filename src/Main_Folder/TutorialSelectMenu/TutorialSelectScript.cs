/*
 * When any player presses Back, this menu hides and the side-select menu shows. Player numbers
 * passed to InputManager start at 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSelectScript : MonoBehaviour
{
    [SerializeField]
    GameObject sideSelectMenu;
    void Update()
    {
        //Back
        for(int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            if (InputManager.Back(i + 1))
            {
                gameObject.SetActive(false);
                sideSelectMenu.SetActive(true);
            }
        }
    }
}
