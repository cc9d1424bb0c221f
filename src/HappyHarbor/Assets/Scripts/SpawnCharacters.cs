/*
 * Spawns the four players onto their teams' ships when a match starts and respawns any who fall
 * overboard, with a countdown on a radial bar, a blinking effect and a greeting sound. Start fixes
 * each player's progress bar, then ReadTeams spawns everyone, and only after that does
 * AssignRespawnPoints read the spawned players' teams to pick their respawn spots. FixedUpdate
 * watches heights and calls SpawnPlayer, which runs SpawnAfterTime as a coroutine that ends by
 * starting Blink. The per-player arrays are indexed by player slot and shared by these methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class SpawnCharacters : MonoBehaviour
{
    /// <summary>
    /// Team per player slot, 1 or 2, after ReadTeams has capped each team at two players.
    /// </summary>
    private int[] teams = new int[4];
    /// <summary>
    /// Respawn spot per player slot, filled by AssignRespawnPoints once the players exist.
    /// </summary>
    private Transform[] respawnPoint = new Transform[4];
    public GameObject[] playerPrefab;
    public GameObject spawnPoints;
    public Transform[] respawnPointsTeamA;
    public Transform[] respawnPointsTeamB;
    public float fallRespawnTime = 5f;
    /// <summary>
    /// Set when a player falls below the height limit so that FixedUpdate starts one respawn per
    /// fall; it is cleared at the end of the respawn.
    /// </summary>
    bool[] falled;
    /// <summary>
    /// 1-based position of each player within its team, used to find the child spawn transform
    /// named Player1 or Player2.
    /// </summary>
    private int[] playerNumInTeam = new int[4];
    /// <summary>
    /// Players counted so far in team 1 (index 0) and team 2 (index 1).
    /// </summary>
    private int[] countPlayersPerTeam = new int[2];
    [SerializeField]
    public int numberOfBlinks; // Quantity of player blinks
    [SerializeField]
    public float timeBetweenBlinks;

    MeshRenderer[][] playerRenderer;

    public ProgressRadialBar[] bar;
    /// <summary>
    /// One cooldown length for all players, overwritten by every SpawnPlayer call and used both as
    /// the countdown limit and as the slider's divisor.
    /// </summary>
    float deadTime;
    /// <summary>
    /// Seconds each player has waited in its current respawn countdown.
    /// </summary>
    float[] timeUntilRise; 
    public static SpawnCharacters Instance = null;
    private SoundManager soundManager;

    private void Awake()
    {
        // Only the first instance registers itself; a later one leaves Instance pointing at the
        // first.
        if (Instance == null)
        {
            Instance = this;
        }
        GameManager.Instance.ResetControllerSettings();
    }

    /// <summary>
    /// Reads the team from each spawned player's PlayerController and hands out points in order, so
    /// the first team 1 player gets respawnPointsTeamA[0] and the second gets [1], and likewise for
    /// team 2. It needs the players already instantiated, and a player whose team is neither 1 nor
    /// 2 gets no point.
    /// </summary>
    private void AssignRespawnPoints()  // Gives one of the spawn points to individual players
    {
        int numPlayersTeamA = 0;
        int numPlayersTeamB = 0;

        for (int i = 0; i < 4; i++)
        {
            if (InGameManager.Instance.players[i].GetComponent<PlayerController>().playerTeam == 1)
            {
                respawnPoint[i] = respawnPointsTeamA[numPlayersTeamA];
                numPlayersTeamA++;
            }

            if (InGameManager.Instance.players[i].GetComponent<PlayerController>().playerTeam == 2)
            {
                respawnPoint[i] = respawnPointsTeamB[numPlayersTeamB];
                numPlayersTeamB++;
            }
        }
    }

    private void Start()
    {
        countPlayersPerTeam[0] = 0;
        countPlayersPerTeam[1] = 0;

        // These assignments replace any Inspector values; 10 blinks at 0.15 s on and 0.15 s off
        // last 3 seconds.
        numberOfBlinks = 10;
        timeBetweenBlinks = 0.15f;
        soundManager = SoundManager.Instance;
        playerRenderer = new MeshRenderer[4][];
        bar = new ProgressRadialBar[4];
        timeUntilRise = new float[4];

        int numPlayersTeamA = 0;
        int numPlayersTeamB = 0;
        // Takes each slot's bar from its team's respawn points, moving the player to the other
        // team once its own already has two, the same rule ReadTeams applies. For controller teams
        // 1,1,1,2 the slots get A[0], A[1], B[0], B[1].
        for (int i = 0; i < bar.Length; i++)
        {
            if (GameManager.Instance.controllers[i].GetTeam() == 1)
            {
                if (numPlayersTeamA == 2)
                {
                    bar[i] = respawnPointsTeamB[numPlayersTeamB].GetComponent<ProgressRadialBar>();
                    numPlayersTeamB++;
                }
                else
                {
                    bar[i] = respawnPointsTeamA[numPlayersTeamA].GetComponent<ProgressRadialBar>();
                    numPlayersTeamA++;
                }
            }
            else
            {
                if (numPlayersTeamB == 2)
                {
                    bar[i] = respawnPointsTeamA[numPlayersTeamA].GetComponent<ProgressRadialBar>();
                    numPlayersTeamA++;
                }
                else
                {
                    bar[i] = respawnPointsTeamB[numPlayersTeamB].GetComponent<ProgressRadialBar>();
                    numPlayersTeamB++;
                }
            }
        }

        // Sized by the player count, while the other per-player arrays hold four.
        falled = new bool[GameManager.Instance.numberOfPlayers];

        // ReadTeams spawns the players and AssignRespawnPoints needs them in place. The first
        // spawn path has no yield, so each StartCoroutine runs it to the end before returning.
        ReadTeams();

        AssignRespawnPoints();
    }

    private void FixedUpdate()
    {
        
        for(int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            if (InGameManager.Instance.players[i] != null)
            {
                // Going below y = -5 counts as overboard; the flag stops one fall from starting a
                // new respawn on every physics step.
                if (InGameManager.Instance.players[i].transform.position.y < -5 && !falled[i])
                {
                    falled[i] = true;

                    // If the player falls overboard while holding an item, the item is dropped
                    if (InGameManager.Instance.players[i].GetComponent<PlayerController>().heldObj != null)
                    {
                        InGameManager.Instance.players[i].GetComponent<PlayerController>().DropObject();  
                    }

                    SpawnPlayer(i, true, fallRespawnTime);
                }
            }
        }
    }

    public void ReadTeams()     
    {
        for(int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            teams[i] = GameManager.Instance.controllers[i].GetTeam();
            
            // A team that already has two players is full, so this player moves to the other one.
            // Example: teams 1,1,1,2 become 1,1,2,2, with playerNumInTeam 1,2,1,2.
            if(countPlayersPerTeam[teams[i] - 1] == 2)
            {           
                if (teams[i] == 1)
                {
                    teams[i] = 2;
                }
                else
                {
                    teams[i] = 1;
                }
            }
            countPlayersPerTeam[teams[i]-1]++;        
            // Stores the 1-based order within the team after the count has been raised.
            playerNumInTeam[i] = countPlayersPerTeam[teams[i] - 1];       
        }

        SpawnPlayers();
    }

    public void SpawnPlayers()
    {
        for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {

            SpawnPlayer(i, false);
        }
    }

    /// <summary>
    /// Resets this player's countdown, sets the shared cooldown and the bar's maximum, then starts
    /// SpawnAfterTime; with time 0 no countdown runs.
    /// </summary>
    public void SpawnPlayer(int i, bool respawn, float time = 0)
    {
        timeUntilRise[i] = 0f;
        deadTime = time;
        bar[i].SetMaxCooldown(deadTime);
        StartCoroutine(SpawnAfterTime(i, respawn, time));
    }

    // This method spawns the player on the boat without instantiating the whole ship

    public IEnumerator SpawnAfterTime(int i, bool respawn, float time)
    {
        // Taken before any yield; the later null checks test this reference, which compares equal
        // to null once the Unity object is destroyed.
        GameObject targetPlayer = InGameManager.Instance.players[i];
        if (respawn)
        {
            if(targetPlayer == null)
            {
                yield break;
            }
            // Needed in case a player falls overboard while split
            targetPlayer.GetComponent<PlayerController>().Die();

            if (time > 0f) // If it has cooldown
            {
                while (timeUntilRise[i] <= deadTime) // Countdown moving the bar
                {
                    // Leaving the game scene ends the coroutine at once, with no respawn and with
                    // falled[i] still set.
                    if(GameManager.Instance.currentGS != GameManager.GameState.gamescene)
                    {
                        yield break;
                    }

                    time -= Time.deltaTime;
                    timeUntilRise[i] += Time.deltaTime;
                    // The bar fills from 0 to 1: with deadTime 5, after 2.5 s it shows 0.5. The
                    // loop ends on the first frame that timeUntilRise passes deadTime, and a
                    // zero-second wait resumes on the next frame.
                    bar[i].SetSliderValue(timeUntilRise[i] / deadTime);
                    yield return new WaitForSeconds(0.00f);
                }
            }
        }

        Transform spawnPoint;
        #region Team A           
            // Any team other than 1 takes the team B branch below.
            if (teams[i] == 1)
            {
               if (respawn)  // If the player is respawning
               {
                   spawnPoint = respawnPoint[i];
                   // In the tutorial the player goes back to its starting transform instead of its
                   // respawn point.
                   if (TutorialManager.Instance.tutorial)
                   {
                       spawnPoint = transform.Find("TeamA").transform.Find("Player" + playerNumInTeam[i]).transform;
                   }

                   // Respawn waits for the next physics step, and the player may be destroyed
                   // meanwhile, hence the check after it.
                   yield return new WaitForFixedUpdate();

                   if (targetPlayer == null)
                    {
                        yield break;
                    }
                targetPlayer.GetComponent<PlayerController>().Respawn(spawnPoint);    // Prior reset the status, position and health of the player

                   bar[i].SetSliderValue(0f);
                   StartCoroutine(Blink(i, numberOfBlinks));

                   if (soundManager)
                   {
                       soundManager.PlaySoundAtGameObject("HiPirate", gameObject, false);  // Say "Hi pirate!"
                   }
                   falled[i] = false;
               }
               else 
               {
                    // Instantiates the player chars
                    spawnPoint = transform.Find("TeamA").transform.Find("Player" + playerNumInTeam[i]).transform;
                    // The prefab is chosen by the controller's mesh index and placed at the team
                    // child named after the player's place in the team. It is then parented to
                    // ship 0 and registered, so that InGameManager.players[i] holds it.
                    targetPlayer = Instantiate(playerPrefab[GameManager.Instance.controllers[i].GetMesh()], spawnPoint.position, playerPrefab[GameManager.Instance.controllers[i].GetMesh()].transform.rotation);
                    targetPlayer.transform.parent = InGameManager.Instance.GetShip(0).transform;
                    InGameManager.Instance.SetPlayer(targetPlayer, i);
                }
            }

            #endregion

            #region Team B

            else
            {
               if (respawn)
               {

                   spawnPoint = respawnPoint[i];
                   
                   if (TutorialManager.Instance.tutorial)
                   {
                       spawnPoint = transform.Find("TeamB").transform.Find("Player" + playerNumInTeam[i]).transform;
                   }

                   yield return new WaitForFixedUpdate();

                   if (targetPlayer == null)
                   {
                       yield break;
                   }
                   targetPlayer.GetComponent<PlayerController>().Respawn(spawnPoint);

                   StartCoroutine(Blink(i, numberOfBlinks));

                   bar[i].SetSliderValue(0f);

                   if (soundManager)
                   {
                       soundManager.PlaySoundAtGameObject("HiPirate", gameObject, false);
                   }
                   falled[i] = false;
               }
               else
               {
                    // Instantiates the player chars
                    spawnPoint = transform.Find("TeamB").transform.Find("Player" + playerNumInTeam[i]).transform;
                    targetPlayer = Instantiate(playerPrefab[GameManager.Instance.controllers[i].GetMesh()], spawnPoint.position, playerPrefab[GameManager.Instance.controllers[i].GetMesh()].transform.rotation);
                    // Team B players are parented to ship 1.
                    targetPlayer.transform.parent = InGameManager.Instance.GetShip(1).transform;
                    InGameManager.Instance.SetPlayer(targetPlayer, i);
                }
            }
            #endregion
    }

    // This method toggles the meshRenderers to give the players a "blink" damage effect

    public IEnumerator Blink(int i, int blinkNo)   // "I" is PlayerX, "blinkNo" is the number of times the char will blink
    {
        // Stores the MeshRenderers under the child named pirate, then turns them on and off
        // blinkNo times, each half lasting timeBetweenBlinks.
        if(InGameManager.Instance.players[i] != null)
        {
            playerRenderer[i] = InGameManager.Instance.players[i].transform.Find("pirate").GetComponentsInChildren<MeshRenderer>();

            while (blinkNo > 0)
            {
                // Stops at once if the player was destroyed or is dead; stopping early also skips
                // the final re-enable below.
                if ((InGameManager.Instance.players[i] == null) || InGameManager.Instance.players[i].GetComponent<PlayerController>().StatusEffects.Contains(PlayerStatus.Dead))
                {
                    yield break;
                }

                blinkNo--;

                //Blinks with customized number of loops
                for (int j = 0; j < playerRenderer[i].Length; j++)
                {
                    playerRenderer[i][j].enabled = true;                   // Visible

                }
                yield return new WaitForSeconds(timeBetweenBlinks);

                if ((InGameManager.Instance.players[i] == null) || InGameManager.Instance.players[i].GetComponent<PlayerController>().StatusEffects.Contains(PlayerStatus.Dead))
                {
                    yield break;
                }

                for (int j = 0; j < playerRenderer[i].Length; j++)
                {
                    if (playerRenderer != null)
                    {
                        playerRenderer[i][j].enabled = false;                    // Not visible
                    }
                }

                yield return new WaitForSeconds(timeBetweenBlinks);
            }

            if ((InGameManager.Instance.players[i] == null) || InGameManager.Instance.players[i].GetComponent<PlayerController>().StatusEffects.Contains(PlayerStatus.Dead))
            {
                yield break;
            }

            //showing the player again
            for (int j = 0; j < playerRenderer[i].Length; j++)
            {
                playerRenderer[i][j].enabled = true;
            }                                      // In case the player ends invisible
        }
    }
}
