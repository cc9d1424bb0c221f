/*
 * Fills the end-of-match score screen. It shows a crown for GameManager.winTeam; a value other
 * than 1 or 2 shows neither crown. It then shows each team's damage, crafting and repair scores,
 * cut down to whole numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreMenu : MonoBehaviour
{
    public Text[] playerScore;
    public int team1, team2;
    public GameObject crown1, crown2;

    private float maxHealth = 10000f;


    // Use this for initialization
    void Start()
    {
        if (GameManager.Instance.winTeam == 1)
        {
            crown1.SetActive(true);

        }
        else if (GameManager.Instance.winTeam == 2)
        {
            crown2.SetActive(true);
        }

        for(int i = 0; i < GameManager.Instance.teamScore.Length; i++)
        {
            // Index 0 is the damage score. The cap of 10000 is written back into GameManager's
            // shared array, so later readers also see the capped value.
            if (GameManager.Instance.teamScore[i][0] > maxHealth)
                GameManager.Instance.teamScore[i][0] = maxHealth;

        }

            // Team rows 0 and 1 map to the first two Text fields, so playerScore needs at least
            // two entries.
            playerScore[0].text = "Damage score: " + ((int)GameManager.Instance.teamScore[0][0]) + '\n' + "Crafting score: " + ((int)GameManager.Instance.teamScore[0][1]) + '\n' + "Repair score: " + ((int)GameManager.Instance.teamScore[0][2]) ;
        playerScore[1].text = "Damage score: " + ((int)GameManager.Instance.teamScore[1][0]) + '\n' + "Crafting score: " + ((int)GameManager.Instance.teamScore[1][1]) + '\n' + "Repair score: " + ((int)GameManager.Instance.teamScore[1][2]);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
