/*
 * Fills the team name labels from GameManager when woken. In the game scene it shows both stored
 * names. In the victory scene it puts the winner in the left label, shows that side's crown and
 * writes a victory line. ChangeNameForTheTeams draws two different random entries from
 * posibleTeamsNames and stores them back in GameManager.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TeamsNames : MonoBehaviour
{
	//for both Summary and VictoryScreen
	public List<string> posibleTeamsNames;
	public GameObject leftTeamName;
	public GameObject rightTeamName;


	private void Awake()
	{
        // Reads currentGS once at Awake, so later state changes do not relabel.
        if (GameManager.Instance.currentGS == GameManager.GameState.gamescene)
        {
            leftTeamName.GetComponent<Text>().text = GameManager.Instance.leftTeamName;
            rightTeamName.GetComponent<Text>().text = GameManager.Instance.rightTeamName;
        }
        if (GameManager.Instance.currentGS == GameManager.GameState.victoryscene)
        {
            // Only winTeam 2 counts as a right-side win; any other value shows the left team.
            if(GameManager.Instance.winTeam == 2)
            {
                leftTeamName.GetComponent<Text>().text = GameManager.Instance.rightTeamName;
                transform.Find("VictoryText").Find("TeamRight").Find("Crown").gameObject.SetActive(true);
            }
            else
            {
                leftTeamName.GetComponent<Text>().text = GameManager.Instance.leftTeamName;
                transform.Find("VictoryText").Find("TeamLeft").Find("Crown").gameObject.SetActive(true);
            }
            (GameObject.Find("Canvas").transform.Find("VictoryPanel").Find("VictoryText").gameObject).GetComponent<Text>().text = "VICTORY FOR " + (leftTeamName.GetComponent<Text>().text) + "!";
        }
    }

    public void ChangeNameForTheTeams()
    {
        int previous = -1;
        // The upper bound is exclusive, giving an index from 0 to Count - 1.
        int randomIndex1 = Random.Range(0, posibleTeamsNames.Count);

        leftTeamName.GetComponent<Text>().text = posibleTeamsNames[randomIndex1];
        GameManager.Instance.leftTeamName = posibleTeamsNames[randomIndex1];
        previous = randomIndex1;

        // Rerolls until the index differs, so the list needs at least two entries or this never
        // ends; equal strings at different indices can still repeat a name.
        while (randomIndex1 == previous)
            randomIndex1 = Random.Range(0, posibleTeamsNames.Count);
        
        rightTeamName.GetComponent<Text>().text = posibleTeamsNames[randomIndex1];
        GameManager.Instance.rightTeamName = posibleTeamsNames[randomIndex1];
    }

}
