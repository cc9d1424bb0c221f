/*
 * Tints the character models on the victory screen by team and by player. Start reads the player
 * count, each player's side and the winning team from GameManager.Instance, then walks the players
 * in index order. Winners fill victoryPlayers from slot 0 upward and everyone else from slot 2
 * upward. Each player index has its own fixed color, which goes onto the first material of the
 * slot's child named "pirate".
 */
using UnityEngine;

public class VictorySceneManager : MonoBehaviour
{
    //players
    public GameObject[] victoryPlayers;
    /// <summary>
    /// Next free slot for each group. Example: players 0 and 2 win, players 1 and 3 lose, so player
    /// 0 goes to slot 0, player 1 to slot 2, player 2 to slot 1 and player 3 to slot 3.
    /// </summary>
    private int nextWinnerSlot, nextLoserSlot;

    // Start is called before the first frame update
    void Start()
    {
        nextWinnerSlot = 0;
        nextLoserSlot = 2;

        //create victory players
        for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            // Any side other than winTeam counts as losing.
            if (GameManager.Instance.playerSide[i] == GameManager.Instance.winTeam)
            {
                //change player colors
                switch (i)
                {
                    case 0:
                        // Renderer.materials gives this renderer its own material instances, so
                        // the tint does not reach other objects that share the material; player
                        // index 0 to 3 picks the color.
                        victoryPlayers[nextWinnerSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(0 / 255f, 105 / 255f, 0 / 255f);
                        break;
                    case 1:
                        victoryPlayers[nextWinnerSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(137 / 255f, 59 / 255f, 0 / 255f);
                        break;
                    case 2:
                        victoryPlayers[nextWinnerSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(0 / 255f, 0 / 255f, 124 / 255f);
                        break;
                    case 3:
                        victoryPlayers[nextWinnerSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(158 / 255f, 158 / 255f, 0 / 255f);
                        break;
                }
                
                // A winner with an index outside 0 to 3 gets no color but still uses up a slot.
                nextWinnerSlot++;
            }
            else
            {
                //change player colors
                switch (i)
                {
                    case 0:
                        victoryPlayers[nextLoserSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(0 / 255f, 105 / 255f, 0 / 255f);
                        break;
                    case 1:
                        victoryPlayers[nextLoserSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(137 / 255f, 59 / 255f, 0 / 255f);
                        break;
                    case 2:
                        victoryPlayers[nextLoserSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(0 / 255f, 0 / 255f, 124 / 255f);
                        break;
                    case 3:
                        victoryPlayers[nextLoserSlot].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = new Color(158 / 255f, 158 / 255f, 0 / 255f);
                        break;
                }

                // Slots with no player assigned keep their material color unchanged.
                nextLoserSlot++;
            }
        }
    }
}
