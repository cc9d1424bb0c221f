/*
 * Builds the end-of-match scene. Each player is shown as a posed model: winners are posed by the
 * title GameManager assigned and put at random spots, losers are put in cages, and each model gets
 * a title panel on the canvas. Start creates the models and panels once and fills in the most and
 * least used shot texts and icons, and Update keeps each panel projected over its model. Pose and
 * panel slots are indexed by player ID 1 to 4.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class VictoryPlayerPlacement : MonoBehaviour
{
    [Header("Prefabs for titles stances.")]
    [SerializeField] GameObject[] mostStunnedPrefab;
    [SerializeField] GameObject[] laziestPrefab;
    [SerializeField] GameObject[] canoneerPrefab;
    [SerializeField] GameObject[] carpenterPrefab;
    [SerializeField] GameObject[] runnerPrefab;
    [SerializeField] GameObject[] alchemistPrefab;
    [SerializeField] GameObject[] blacksmithPrefab;
    [SerializeField] GameObject[] leftLoserCagePrefab;
    [SerializeField] GameObject[] rightLoserCagePrefab;
    [SerializeField] GameObject[] defaultPrefab;
    [SerializeField] GameObject titlePanelPrefab;
    [SerializeField] Vector3 panelOffsetLosers;
    [SerializeField] Vector3 panelOffsetWinners;

    [Header("Icons for projectiles.")]
    [SerializeField] Sprite incendiaryIcon;
    [SerializeField] Sprite explosiveIcon;
    [SerializeField] Sprite dynamiteIcon;
    [SerializeField] Sprite slimeIcon;
    [SerializeField] Sprite drunkenIcon;
    [SerializeField] Sprite ghostIcon;


    [Header("Places to instantiate players.")]
    [SerializeField] Transform canoneerPlace;
    [SerializeField] Transform alchemistPlace;
    [SerializeField] Transform blacksmithPlace;
    [SerializeField] Transform leftLoserCagePlace;
    [SerializeField] Transform rightLoserCagePlace;
    [SerializeField] List<Transform> randomPlaces;

    [Header("Just need this.")]
    [SerializeField] Transform canvas;
    [SerializeField] GameObject mostUsedPanel;
    [SerializeField] Text mostUsedText;
    [SerializeField] Image mostUsedImage;
    [SerializeField] GameObject leastUsedPanel;
    [SerializeField] Text leastUsedText;
    [SerializeField] Image leastUsedImage;

    /// <summary>
    /// Team per player, stored at the player's ID minus one.
    /// </summary>
    int[] playerTeam;
    int winningTeam;
    GameObject[] playerPose;
    GameObject[] playerTitle;

    /// <summary>
    /// Set once the first loser is placed, which sends every later loser to the right cage.
    /// </summary>
    bool firstCagePlaced = false;


    void Start()
    {
        playerTeam = new int[GameManager.Instance.numberOfPlayers];
        firstCagePlaced = false;
        winningTeam = GameManager.Instance.winTeam;
        // Size 5 so that player IDs 1 to 4 index directly; slot 0 stays null.
        playerPose = new GameObject[5];
        playerTitle = new GameObject[5];
        InstatiateModels();
        SetTextsAndIcons();
    }

    void Update()
    {
        UpdatePanelPosition();
    }

    /// <summary>
    /// Returns the pose prefab for a title, indexed by the player's mesh number; titles with no
    /// array of their own, such as Default, use defaultPrefab.
    /// </summary>
    GameObject GetModel (PlayerTitle title, int playerPrefab)
    {
        switch (title)
        {
            case PlayerTitle.MostStunned:
                return mostStunnedPrefab[playerPrefab];
            case PlayerTitle.LaziestPirate:
                return laziestPrefab[playerPrefab];
            case PlayerTitle.Canoneer:
                return canoneerPrefab[playerPrefab];
            case PlayerTitle.Carpenter:
                return carpenterPrefab[playerPrefab];
            case PlayerTitle.Runner:
                return runnerPrefab[playerPrefab];
            case PlayerTitle.Alchemist:
                return alchemistPrefab[playerPrefab];
            case PlayerTitle.Blacksmith:
                return blacksmithPrefab[playerPrefab];
            default:
                return defaultPrefab[playerPrefab];
        }
    }

    void InstatiateModels ()
    {
        // Titles must be assigned before GetPlayerTitle and GetTitleText read them.
        GameManager.Instance.AssignPlayerTitles();

        for (int i = 1; i < 5; i++)
        {
            Color playerColor = Color.grey;

            PlayerTitle title = GameManager.Instance.GetPlayerTitle(i);

            GameObject modelToInstantiate;

            //Reads data from the players saved in game manager.
            foreach (var player in GameManager.Instance.controllers)
            {
                // Team and color come from the controller whose ID matches; if none matches, the
                // team stays 0 and the color grey. The mesh index below is read from controllers[i
                // - 1] by position instead.
                if (player.GetID() == i)
                {
                    playerTeam[i-1] = player.GetTeam();
                    playerColor = player.GetColor();
                }
            }

            // A loser's prefab depends on firstCagePlaced, which is flipped only in the placement
            // step below, so prefab and place agree: the first loser gets the left cage prefab at
            // the left cage place.
            if (playerTeam[i-1] == winningTeam)
            {
                modelToInstantiate = GetModel(title, GameManager.Instance.controllers[i - 1].GetMesh());
            }
            else if(firstCagePlaced == false)
            {
                modelToInstantiate = leftLoserCagePrefab[GameManager.Instance.controllers[i - 1].GetMesh()];
            }
            else
            {
                modelToInstantiate = rightLoserCagePrefab[GameManager.Instance.controllers[i - 1].GetMesh()];
            }

             
            if (playerTeam[i-1] == winningTeam)
            {
                // GetSpawnPoint removes the place it returns, so no two winners share a spot.
                playerPose[i] = Instantiate(modelToInstantiate, GetSpawnPoint(title));
            }
            else if (firstCagePlaced == false)
            {
                playerPose[i] = Instantiate(modelToInstantiate, leftLoserCagePlace);
                firstCagePlaced = true;
            }
            else
            {
                // Every loser after the first shares the right cage place.
                playerPose[i] = Instantiate(modelToInstantiate, rightLoserCagePlace);
            }


            //Uses the PModel to recolor and somewhat reskin the model.
            playerPose[i].transform.Find("Pirate").GetComponent<Renderer>().materials[0].color = playerColor;


            //Instantiates the panels on the canvas
            playerTitle[i] = Instantiate(titlePanelPrefab, canvas);

            //Moves them each to their position
            if (playerTeam[i-1] == winningTeam)
            {
                // The screen position of the model plus an offset, one for winners and one for
                // losers, puts the panel above the model.
                playerTitle[i].transform.position = Camera.main.WorldToScreenPoint(playerPose[i].transform.position + panelOffsetWinners);
            }
            else
            {
                playerTitle[i].transform.position = Camera.main.WorldToScreenPoint(playerPose[i].transform.position + panelOffsetLosers);
            }
            //Puts the respective text on it.
            playerTitle[i].GetComponentInChildren<Text>().text = GetTitleText(title, i);
        }
    }

    void UpdatePanelPosition() //Applies position to panel
    {
        // Repeats the projection from InstatiateModels each frame so panels follow the models and
        // camera. The null check skips panels removed by DestroyTitles, since destroyed Unity
        // objects compare equal to null.
        for(int i = 1; i < 5; i++)
        {
            if (playerTitle[i] != null)
            {
                if (playerTeam[i - 1] == winningTeam)
                {
                    playerTitle[i].transform.position = Camera.main.WorldToScreenPoint(playerPose[i].transform.position + panelOffsetWinners);
                }
                else
                {
                    playerTitle[i].transform.position = Camera.main.WorldToScreenPoint(playerPose[i].transform.position + panelOffsetLosers);
                }
            }
        }
    }

    void SetTextsAndIcons()
    {
        // Counts come from GameManager, e.g. "MOST USED : 12 X ".
        mostUsedText.text = "MOST USED : " + GameManager.Instance.GetMostUsedShotCount() + " X ";
        leastUsedText.text = "LEAST USED : " + GameManager.Instance.GetLeastUsedShotCount() + " X ";

        mostUsedImage.sprite = GetBallIcon(GameManager.Instance.GetMostUsedShot());
        leastUsedImage.sprite = GetBallIcon(GameManager.Instance.GetLeastUsedShot());
    }

    string GetTitleText(PlayerTitle title, int playerNumber)
    {
        switch (title)
        {
            case PlayerTitle.MostStunned:
                // Each stat is rounded to the nearest whole number, so a Runner at 123.6 units
                // reads "RAN 124 UNITS".
                return "MOST STUNNED \n WAS STUNNED " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " TIMES";
            case PlayerTitle.LaziestPirate:
                return "SLACKER \n ONLY INTERACTED " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " TIMES";
            case PlayerTitle.Canoneer:
                return "CANNONEER \n SHOT " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " PROJECTILES";
            case PlayerTitle.Carpenter:
                return "CARPENTER \n REPAIRED " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " TILES";
            case PlayerTitle.Runner:
                return "RUNNER \n RAN " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " UNITS";
            case PlayerTitle.Alchemist:
                return "ALCHEMIST \n CRAFTED " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " UTILITARY SHOTS";
            case PlayerTitle.Blacksmith:
                return "BLACKSMITH \n CRAFTED " + Mathf.RoundToInt(GameManager.Instance.GetProgressToStat(title, playerNumber)) + " DAMAGING SHOTS";
            case PlayerTitle.Default:
                return "BORING \n DID NOTHING SPECIAL";
            default:
                return "ERROR";
        }
    }

    /// <summary>
    /// Display name for each projectile type, and ERROR for any other type.
    /// </summary>
    string GetBallText(ProjectileType ball)
    {
        switch (ball)
        {
            case ProjectileType.DrunkenBarrel:
                return "Drunken Barrel";
            case ProjectileType.Explosive:
                return "Explosive Shot";
            case ProjectileType.Ghost:
                return "Ghost Shot";
            case ProjectileType.Incendiary:
                return "Incendiary Shot";
            case ProjectileType.Slime:
                return "Slime Shot";
            case ProjectileType.Taunt:
                return "Taunt Shot";
            default:
                return "ERROR";
        }
    }

    Sprite GetBallIcon(ProjectileType ball)
    {
        switch (ball)
        {
            case ProjectileType.DrunkenBarrel:
                return drunkenIcon;
            case ProjectileType.Explosive:
                return explosiveIcon;
            case ProjectileType.Ghost:
                return ghostIcon;
            case ProjectileType.Incendiary:
                return incendiaryIcon;
            case ProjectileType.Slime:
                return slimeIcon;
            case ProjectileType.Taunt:
                // Taunt shots use the dynamite icon; other types get no sprite.
                return dynamiteIcon;
            default:
                return null;
        }
    }

    Transform GetSpawnPoint(PlayerTitle title)
    {
        //Turns out we are using no fixed spots.
        int rand = Random.Range(0, randomPlaces.Count);
        // The title is not used. A random remaining place is taken and removed, and integer
        // Random.Range excludes its maximum, so rand is a valid index while places remain; an
        // empty list makes this lookup throw.
        Transform spawnPoint = randomPlaces[rand];

        randomPlaces.RemoveAt(rand);

        return spawnPoint;
    }

    public void DestroyTitles()
    {
        // Covers slot 0 as well, which holds no panel.
        for(int i = 0; i < playerTitle.Length; i++)
        {
            DestroyObject(playerTitle[i]);
        }
    }
}
