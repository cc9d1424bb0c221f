/*
 * Keeps game-wide state that lasts across scene loads: the game state, controller and team setup,
 * team scores, per-player statistics used to hand out end-of-game titles, and projectile usage
 * counts. Awake builds the controller tables and team sides, and OnEnable reads the active scene
 * to set the current state and resets scores and statistics. Each Update copies controller teams
 * into playerSide, then calls ChangeScene, which acts only when other code has set nextGS to a
 * state different from currentGS. During play, IncreaseProgressToStat and IncreaseProjectileCount
 * add to the statistics, and AssignPlayerTitles ranks them, after which GetPlayerTitle and the
 * shot queries read the results.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

/// <summary>
/// Singleton class that handles Game States
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Default controller setup made in Awake, kept apart from controllers so that
    /// ResetControllerSettings can copy it back.
    /// </summary>
    public Controller[] standardControllerSettings;
    /// <summary>
    /// Controller is a struct, so calls such as controllers[i].SetTeam change the array element in
    /// place, but a Controller copied into a local variable does not change the array.
    /// </summary>
    public Controller[] controllers;
    SoundManager soundManager;

    /// <summary>
    /// Indexed as [player slot][score event]; InitializeScores sizes it to playerSide.Length by
    /// numberOfScoreEvents.
    /// </summary>
    public float[][] teamScore;
    public GameDifficulties currentDifficulty;
    public List<int> currentLayoutList;
    [HideInInspector]
    public bool gameIsPaused;
    [HideInInspector]
    public bool cheatsOn;
    [HideInInspector]
    public bool isAbleToPause = false;
    [HideInInspector]
    public bool nightEventOn;
    /// <summary>
    /// Team of each player slot, refreshed from controllers[i].GetTeam() on every Update.
    /// </summary>
    public int[] playerSide;
    public bool showHints;
    public bool showFps;

    public int numberOfPlayers = 4;
    public enum GameState
    {
        mainmenu,
        gamescene,
        victoryscene,
        tutorialscene
    };
    public enum ScoreType
    {
        damage,
        forge,
        repair
    };
    /// <summary>
    /// Holds the state in effect before the latest ChangeScene switch.
    /// </summary>
    public GameState previousGS = GameState.gamescene;
    public GameState currentGS = GameState.gamescene;
    /// <summary>
    /// Other code sets this to request a scene change, which the next Update carries out through
    /// ChangeScene.
    /// </summary>
    public GameState nextGS;

    public int numberOfScoreEvents = 3;
    public string leftTeamName = "Scurvy Dogs";
    public string rightTeamName = "Jolly Rogers";
    public int winTeam = 1;

    /// <summary>
    /// Each statistics list holds one Score per player slot. CheckTitle sorts these lists in place,
    /// so list position does not match player number and lookups search by playerNumber.
    /// </summary>
    List<Score> stuns;
    List<Score> interactions;
    List<Score> shotsFired;
    List<Score> tilesRepaired;
    List<Score> distanceTravelled;
    List<Score> alchemyCrafted;
    List<Score> forgeCrafted;
    /// <summary>
    /// title holds the title of each player slot, and titleGiven records which titles are already
    /// assigned, indexed by (int)PlayerTitle.
    /// </summary>
    PlayerTitle[] title;
    bool[] titleGiven;
    /// <summary>
    /// Usage count for each ProjectileType, indexed by (int)ProjectileType.
    /// </summary>
    int[] projectilesCount;

    static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed instance as null. AddComponent runs
            // Awake on the new active object at once, and Awake sets _instance, so the getter
            // returns the new manager.
            if (_instance == null)
            {
                GameObject gOb = new GameObject("GameManager");
                gOb.AddComponent<GameManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Sets all fields for Score tracking
    /// </summary>
    private void InitialiseStatistics()
    {
        // New lists are created rather than cleared, which also undoes the reordering left by
        // earlier CheckTitle sorts.
        stuns = new List<Score>();
        interactions = new List<Score>();
        shotsFired = new List<Score>();
        tilesRepaired = new List<Score>();
        distanceTravelled = new List<Score>();
        alchemyCrafted = new List<Score>();
        forgeCrafted = new List<Score>();

        // Five slots are created, for player numbers 0 to 4. New bool arrays start all false, so
        // no title is marked as given.
        title = new PlayerTitle[5];
        titleGiven = new bool[(int)PlayerTitle.COUNT];

        for (int i = 0; i < 5; ++i)
        {
            stuns.Add(new Score(i, 0));
            interactions.Add(new Score(i, 0));
            shotsFired.Add(new Score(i, 0));
            tilesRepaired.Add(new Score(i, 0));
            distanceTravelled.Add(new Score(i, 0));
            alchemyCrafted.Add(new Score(i, 0));
            forgeCrafted.Add(new Score(i, 0));

            title[i] = PlayerTitle.Default;
        }

        // A new int array starts at zero for every projectile type.
        projectilesCount = new int[(int)ProjectileType.COUNT];
    }

    /// <summary>
    /// Assigns the given Title to a player based on certain stats and ranked position
    /// </summary>
    /// <param name="toCheck">Title to assign</param>
    private void CheckTitle(PlayerTitle toCheck)
    {
        // Every case follows the same pattern: sort the list into ranking order, then give the
        // title to the highest-ranked player who still has Default. For example, with stun values
        // {p0:3, p1:7, p2:7} and p1 already titled, the order is p1 or p2 first (List.Sort is
        // unstable, so ties can come in either order), then p0, and the title goes to whichever of
        // p2 or p1 holds Default. If every player already has a title, nothing changes and
        // titleGiven stays false.
        switch (toCheck)
        {
            case PlayerTitle.MostStunned:
                stuns.Sort(new ScoreComparator());
                foreach (Score score in stuns)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.LaziestPirate:
                // ScoreComparator sorts in descending order, so reversing gives ascending order,
                // and this title goes to the player with the fewest interactions.
                interactions.Sort(new ScoreComparator());
                interactions.Reverse();
                foreach (Score score in interactions)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.Alchemist:
                alchemyCrafted.Sort(new ScoreComparator());
                foreach (Score score in alchemyCrafted)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.Blacksmith:
                forgeCrafted.Sort(new ScoreComparator());
                foreach (Score score in forgeCrafted)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.Canoneer:
                shotsFired.Sort(new ScoreComparator());
                foreach (Score score in shotsFired)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.Carpenter:
                tilesRepaired.Sort(new ScoreComparator());
                foreach (Score score in tilesRepaired)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            case PlayerTitle.Runner:
                distanceTravelled.Sort(new ScoreComparator());
                foreach (Score score in distanceTravelled)
                {
                    if (title[score.playerNumber] == PlayerTitle.Default)
                    {
                        titleGiven[(int)toCheck] = true;
                        title[score.playerNumber] = toCheck;
                        break;
                    }
                }
                break;
            // Default and any other title not handled above are left unassigned.
            default:
                break;
        }
    }

    /// <summary>
    /// Increase progress to certain statistics for a player
    /// </summary>
    /// <param name="title">The statistic to increase</param>
    /// <param name="playerNumber">Player number</param>
    /// <param name="progress">Amount of progress to add</param>
    public void IncreaseProgressToStat(PlayerTitle title, int playerNumber, float progress)
    {
        // Adds progress only to the Score whose playerNumber matches. An unknown player number or
        // an unhandled title changes nothing. Because the lists may have been reordered by
        // CheckTitle, a search is used instead of indexing by player number.
        switch (title)
        {
            case PlayerTitle.MostStunned:
                foreach (Score score in stuns)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.LaziestPirate:
                foreach (Score score in interactions)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.Canoneer:
                foreach (Score score in shotsFired)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.Carpenter:
                foreach (Score score in tilesRepaired)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.Runner:
                foreach (Score score in distanceTravelled)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.Alchemist:
                foreach (Score score in alchemyCrafted)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
            case PlayerTitle.Blacksmith:
                foreach (Score score in forgeCrafted)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        score.value += progress;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Get the current progress to a certain title for a player
    /// </summary>
    /// <param name="title">Title to check progress for</param>
    /// <param name="playerNumber">Player number</param>
    /// <returns></returns>
    public float GetProgressToStat(PlayerTitle title, int playerNumber)
    {
        // Returns the first Score matching playerNumber in the list for the title. If the player
        // number is not found, or the title has no list, control reaches the final return 0.
        switch (title)
        {
            case PlayerTitle.MostStunned:
                foreach (Score score in stuns)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.LaziestPirate:
                foreach (Score score in interactions)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.Canoneer:
                foreach (Score score in shotsFired)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.Carpenter:
                foreach (Score score in tilesRepaired)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.Runner:
                foreach (Score score in distanceTravelled)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.Alchemist:
                foreach (Score score in alchemyCrafted)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
            case PlayerTitle.Blacksmith:
                foreach (Score score in forgeCrafted)
                {
                    if (score.playerNumber == playerNumber)
                    {
                        return score.value;
                    }
                }
                break;
        }

        return 0;
    }

    /// <summary>
    /// Increases the count for the given projectile type
    /// </summary>
    /// <param name="projectile">Projectile type to count</param>
    public void IncreaseProjectileCount(DeliverableItem projectile)
    {
        // Counts by the projectile's type. The array is replaced by InitialiseStatistics, so
        // counts cover only the period since the last reset.
        projectilesCount[(int)projectile.type]++;
    }

    /// <summary>
    /// Helper class for Score tracking
    /// </summary>
    class Score
    {
        public int playerNumber;
        public float value;

        public Score(int nr, float val)
        {
            playerNumber = nr;
            value = val;
        }
    }

    /// <summary>
    /// Helper class to compare scores for ranking
    /// </summary>
    class ScoreComparator : IComparer<Score>
    {
        /// <summary>
        /// A higher value sorts first, which gives descending order: Compare(7, 3) returns -1, so
        /// the 7 comes before the 3. Equal values return 0.
        /// </summary>
        public int Compare(Score s1, Score s2)
        {
            if (s1.value == s2.value)
            {
                return 0;
            }
            else if (s1.value > s2.value)
            {
                return -1;
            }

            return 1;
        }
    }

    /// <summary>
    /// Assigns a Title to each player of a game from the available options
    /// </summary>
    public void AssignPlayerTitles()
    {
        // Goes through the titles in enum order, so titles with lower enum values choose first
        // among the players who still have Default. Titles already marked in titleGiven are
        // skipped, so calling this again does not move titles that were already given.
        for (int i = 0; i < (int)PlayerTitle.COUNT; ++i)
        {
            if (!titleGiven[i])
            {
                CheckTitle((PlayerTitle)i);
            }
        }
    }

    /// <summary>
    /// Returns a player's title
    /// </summary>
    /// <param name="playerNumber">Player number</param>
    /// <returns>Title of given player</returns>
    public PlayerTitle GetPlayerTitle(int playerNumber)
    {
        // Returns Default for players who did not receive a title. The index must be between 0 and
        // 4.
        return title[playerNumber];
    }

    /// <summary>
    /// Returns the count of the least used projectile
    /// </summary>
    /// <returns>Count of least used projectile</returns>
    public float GetLeastUsedShotCount()
    {
        int nr = 0;
        float minUsed = float.PositiveInfinity;

        for (int i = 0; i < (int)ProjectileType.COUNT; ++i)
        {
            // Because of <=, a tie moves the result to the later type. Since minUsed starts at
            // infinity, the first type always sets it, and the result is the smallest count.
            if (projectilesCount[i] <= minUsed)
            {
                minUsed = projectilesCount[i];
                nr = i;
            }
        }

        return minUsed;
    }
        
    /// <summary>
    /// Returns the type of the most used projectile
    /// </summary>
    /// <returns>Type of the most used projectile</returns>
    public ProjectileType GetMostUsedShot()
    {
        int nr = 0;
        int maxUsed = 0;

        for (int i = 0; i < (int)ProjectileType.COUNT; ++i)
        {
            // Both maxUsed and nr start at 0, and ties are taken by >=, so the last type with the
            // highest count wins. If all counts are zero, the last type (COUNT - 1) is returned.
            if (projectilesCount[i] >= maxUsed)
            {
                maxUsed = projectilesCount[i];
                nr = i;
            }
        }

        return (ProjectileType)nr;
    }

    /// <summary>
    /// Returns the count of the most used projectile
    /// </summary>
    /// <returns>Count of most used projectile</returns>
    public float GetMostUsedShotCount()
    {
        // Same scan as GetMostUsedShot, but it returns the count. For counts {2, 5, 5} it returns
        // 5.
        int nr = 0;
        int maxUsed = 0;

        for (int i = 0; i < (int)ProjectileType.COUNT; ++i)
        {
            if (projectilesCount[i] >= maxUsed)
            {
                maxUsed = projectilesCount[i];
                nr = i;
            }
        }

        return maxUsed;
    }

    /// <summary>
    /// Returns the type of the least used projectile
    /// </summary>
    /// <returns>Type of least used projectile</returns>
    public ProjectileType GetLeastUsedShot()
    {
        int nr = 0;
        float minUsed = float.PositiveInfinity;

        for (int i = 0; i < (int)ProjectileType.COUNT; ++i)
        {
            // With <=, the last type with the lowest count wins. For counts {0, 3, 0} it returns
            // type 2.
            if (projectilesCount[i] <= minUsed)
            {
                minUsed = projectilesCount[i];
                nr = i;
            }
        }

        return (ProjectileType)nr;
    }

    /// <summary>
    /// Runs every frame from Update and does nothing until nextGS differs from currentGS.
    /// </summary>
    void ChangeScene()
    {
        if (currentGS != nextGS)
        {
            //RUMBLE OFF
            XInputDotNetPure.GamePad.SetVibration((XInputDotNetPure.PlayerIndex)0, 0f, 0f);
            // Vibration is turned off on gamepad indices 0 to 3 so that no rumble keeps running
            // after the scene changes.
            XInputDotNetPure.GamePad.SetVibration((XInputDotNetPure.PlayerIndex)1, 0f, 0f);
            XInputDotNetPure.GamePad.SetVibration((XInputDotNetPure.PlayerIndex)2, 0f, 0f);
            XInputDotNetPure.GamePad.SetVibration((XInputDotNetPure.PlayerIndex)3, 0f, 0f);

            bool asyncLoad = false;

            switch (nextGS)
            {
                case (GameState.mainmenu):
                    SceneManager.LoadScene("MainMenu");
                    asyncLoad = false;
                    break;
                case (GameState.gamescene):
                    // A new match resets the winning team, team scores and player statistics
                    // before the game scene loads.
                    winTeam = 0;
                    InitializeScores();
                    InitialiseStatistics();
                    // These two loading branches need an object named "Canvas" in the current
                    // scene, with a child "LoadingScreenNew"; LoadNewScene fills in the Slider
                    // found in that child.
                    GameObject.Find("Canvas").transform.Find("LoadingScreenNew").gameObject.SetActive(true);
                    asyncLoad = true;
                    StartCoroutine(LoadNewScene("artScene"));
                    break;
                case (GameState.victoryscene):
                    SceneManager.LoadScene("VictoryMenu");
                    asyncLoad = false;
                    break;
                case (GameState.tutorialscene):
                    GameObject.Find("Canvas").transform.Find("LoadingScreenNew").gameObject.SetActive(true);
                    asyncLoad = true;
                    StartCoroutine(LoadNewScene("Tutorial"));
                    break;
            }
            // The state is updated straight away, even while an async load is still running, so
            // the next Update sees matching states and does not start the load again.
            previousGS = currentGS;
            currentGS = nextGS;
            // For the synchronous loads the sound manager is told now. For the async loads,
            // LoadNewScene tells it after the loading screen delay, just before the scene loads.
            if (asyncLoad == false) soundManager.ChangeGameState();
        }
    }

    public void InitializeScores()
    {
        // Makes one row per player slot, each with numberOfScoreEvents entries. With the defaults
        // of 4 players and 3 events, the result is a 4x3 array of zeros.
        teamScore = new float[playerSide.Length][];
        for (int i = 0; i < playerSide.Length; i++)
        {
            teamScore[i] = new float[numberOfScoreEvents];
            for (int j = 0; j < numberOfScoreEvents; j++)
                teamScore[i][j] = 0;
        }
    }

    public void Pause()
    {
        // A time scale of zero stops scaled time, which also halts WaitForSeconds coroutines such
        // as LoadNewScene until Resume sets it back to 1.
        Time.timeScale = 0;
        gameIsPaused = true;
    }

    public void Resume()
    {
        Time.timeScale = 1;
        gameIsPaused = false;
    }

    private void Awake()
    {
        // playerSide is created here because Awake runs before OnEnable, and OnEnable's
        // InitializeScores reads playerSide.Length.
        playerSide = new int[numberOfPlayers];
        _instance = this;
        // Keeps the manager, and so the state, scores and controller setup, alive across scene
        // loads.
        DontDestroyOnLoad(this);
        cheatsOn = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        currentDifficulty = GameDifficulties.hard;

        // When the inspector leaves currentGS at its default value, it is gamescene here, because
        // OnEnable has not yet mapped the active scene.
        if (currentGS != GameState.mainmenu)
        {
            showHints = false;
            showFps = true;
        }

        controllers = new Controller[numberOfPlayers];
        standardControllerSettings = new Controller[numberOfPlayers];
        // Indexing the array changes each struct element in place, so every controller records its
        // own slot number.
        for (int i = 0; i < numberOfPlayers; i++)
        {
            controllers[i].SetControllerNumber(i);
            standardControllerSettings[i].SetControllerNumber(i);
        }
        // Slots 0 to 3 are set directly, so numberOfPlayers must be at least 4 or this throws.
        // Slots 0 and 1 go on team 1 and slots 2 and 3 on team 2, and each slot gets its own id,
        // colour and mesh index.
        controllers[0].SetController(1, 1, new Color32(0, 105, 0, 255), false, 0);
        controllers[1].SetController(2, 1, new Color32(137, 59, 0, 255), false, 1);
        controllers[2].SetController(3, 2, new Color32(0, 0, 124, 255), false, 2);
        controllers[3].SetController(4, 2, new Color32(158, 158, 0, 255), false, 3);
        
        standardControllerSettings[0].SetController(1, 1, new Color32(0, 105, 0, 255), false, 0);
        standardControllerSettings[1].SetController(2, 1, new Color32(137, 59, 0, 255), false, 1);
        standardControllerSettings[2].SetController(3, 2, new Color32(0, 0, 124, 255), false, 2);
        standardControllerSettings[3].SetController(4, 2, new Color32(158, 158, 0, 255), false, 3);

        // Matches the teams just given to the controllers. After this, Update keeps playerSide in
        // step with the controllers.
        playerSide[0] = 1;
        playerSide[1] = 1;
        playerSide[2] = 2;
        playerSide[3] = 2;

        soundManager = SoundManager.Instance;

    }


    public void OnEnable()
    {
        // Maps the active scene name to a state and sets nextGS to the same state, so ChangeScene
        // does nothing until a new state is requested. For a scene name not listed here, the
        // previous states are kept.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            currentGS = GameState.mainmenu;
            nextGS = GameState.mainmenu;
        }
        else if (SceneManager.GetActiveScene().name == "artScene")
        {
            currentGS = GameState.gamescene;
            nextGS = GameState.gamescene;
        }
        else if (SceneManager.GetActiveScene().name == "VictoryMenu")
        {
            currentGS = GameState.victoryscene;
            nextGS = GameState.victoryscene;
        }
        else if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            currentGS = GameState.tutorialscene;
            nextGS = GameState.tutorialscene;
        }

        // Scores and statistics are reset every time the component is enabled, which includes the
        // first time after Awake.
        InitializeScores();
        InitialiseStatistics();
    }

    public void ChangeCursorState()
    {
        if (cheatsOn)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
    }

    public void Update()
    {
        // Only four slots are copied here, whatever numberOfPlayers is set to.
        for (int i = 0; i < 4; i++)
        {
            playerSide[i] = controllers[i].GetTeam();
        }
        // Team sides are refreshed before a scene change, so InitializeScores in the gamescene
        // branch uses the current team assignment.
        ChangeScene();

        //Debugging
        if (Input.GetKeyDown(KeyCode.BackQuote) && !cheatsOn)
        {
            cheatsOn = true;
            ChangeCursorState();
        }
        else if (Input.GetKeyDown(KeyCode.BackQuote) && cheatsOn)
        {
            cheatsOn = false;
            ChangeCursorState();
        }
    }

    IEnumerator LoadNewScene(string scene)
    {
        // The slider gains 0.3 after the first second. Each loop pass then waits 1 second twice,
        // because (i+1)/2 is integer division and gives 1 for both i = 1 and i = 2, and adds 0.15
        // each time. After about 5 seconds the slider is at 0.9, and the last 0.1 is left for the
        // load itself.
        int numberOfSecondsInLoadingScreen = 3;

        soundManager.CallFadeOutAndStop(soundManager.timeFadeOutBackground);
        soundManager.StopWaterSound();

        Slider slide = GameObject.Find("Canvas").transform.Find("LoadingScreenNew").GetComponentInChildren<Slider>();
        slide.value = 0;
        
        yield return new WaitForSeconds(1f);
        slide.value += 0.9f / numberOfSecondsInLoadingScreen;
        for (int i = 1; i < numberOfSecondsInLoadingScreen; i++)
        {
            yield return new WaitForSeconds((i+1)/2);
            slide.value += 0.9f / (numberOfSecondsInLoadingScreen * 2);
            yield return new WaitForSeconds((i+1)/2);
            slide.value += 0.9f / (numberOfSecondsInLoadingScreen * 2);
        }

        soundManager.ChangeGameState();

        // With allowSceneActivation false, Unity stops the load at progress 0.9 and leaves isDone
        // false until activation is allowed. The slider therefore moves from 0.9 to 0.99 during
        // loading, is set to 1 at 0.9, and the scene then activates.
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        while (!async.isDone)
        {
            slide.value = 0.9f + async.progress / 10;
            if (async.progress == 0.9f)
            {
                slide.value = 1f;
                async.allowSceneActivation = true;
            }
            // Waits one frame between progress checks so the loading screen keeps drawing.
            yield return null;
        }
    }

    public void ResetControllerSettings()
    {
        for (int i = 0; i < numberOfPlayers; i++)
        {
            // Copies every default setting except the controller number, which SetController does
            // not change, so each slot keeps its own number.
            int idSAVE = standardControllerSettings[i].GetID();
            int teamSAVE = standardControllerSettings[i].GetTeam();
            Color colSAVE = standardControllerSettings[i].GetColor();
            bool inactive = standardControllerSettings[i].GetInactive();
            int model = standardControllerSettings[i].GetMesh();

            controllers[i].SetController(idSAVE, teamSAVE, colSAVE, inactive, model);
        }
    }

    /// <summary>
    /// Holds per-slot controller data; ID, team, colour, inactive flag and mesh index are set
    /// together by SetController. As a value type, any copy taken from the controllers array is
    /// separate from the array element.
    /// </summary>
    public struct Controller
    {
        private int controllerNumber, ID, team, playerPrefab;
        private Color color;
        private bool isInactive;

        public void SetController(int id, int TEAM, Color col, bool inactive, int playerMesh)
        {
            this.ID = id;
            this.team = TEAM;
            this.color = col;
            this.isInactive = inactive;
            this.playerPrefab = playerMesh;
        }

        public void SetControllerNumber(int i)
        {
            this.controllerNumber = i;
        }
        public void SetID(int i)
        {
            this.ID = i;
        }
        public void SetTeam(int i)
        {
            this.team = i;
        }
        public void SetColor(Color i)
        {
            this.color = i;
        }
        public void SetInactive(bool state)
        {
            this.isInactive = state;
        }
        public void SetMesh(int i)
        {
            this.playerPrefab = i;
        }
        public int GetControllerNumber()
        {
            return this.controllerNumber;
        }
        public int GetID()
        {
            return this.ID;
        }
        public int GetTeam()
        {
            return this.team;
        }
        public Color GetColor()
        {
            return this.color;
        }
        public bool GetInactive()
        {
            return this.isInactive;
        }
        public int GetMesh()
        {
            return this.playerPrefab;
        }
    }
}
