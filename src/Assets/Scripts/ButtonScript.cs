/*
 * Runs a step-by-step tutorial for two ships: groups of instructions edited in the inspector
 * become lists of steps, and ship A and ship B each move through the current group on their own
 * while an on-screen button prompt marks the next object to use. Update builds the steps once the
 * players exist. After that, each frame it spawns the prompt for each ship's current step and lets
 * only the players that step names interact. Gameplay code calls Check, CheckHole, ForgeDone, Eat
 * or ShootInWater to move a ship forward or back, and Approve to ask whether an object and prompt
 * match a current step. When both ships finish a group, WaitForEnable moves to the next group,
 * OnFirstEnter applies that group's setup, and StartPopup pauses the game behind an instruction
 * popup. Players are tracked by slot (0 and 1 on ship A, 2 and 3 on ship B) through playerPosition
 * and reversePlayerPos, which must be built before CreateTutorial runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class ButtonScript : MonoBehaviour
{
    /// <summary>
    /// Ship A scene objects that tutorial steps point at; group setup also changes the cannon
    /// holder, barrel-down object and tile manager directly.
    /// </summary>
    [Header("Ship A Objects")]
    public GameObject shipAIronSpawner;
    public GameObject shipARumSpawner;
    public GameObject shipAPlugSpawner;
    public GameObject shipAFurnace;
    public GameObject shipACraftingTable;
    public GameObject shipACannonHolder;
    public GameObject shipABarrel;
    public GameObject shipATileManager;
    public GameObject shipABarrelDown;

    /// <summary>
    /// Same roles as the ship A objects; these fill the second entry of every step.
    /// </summary>
    [Header("Ship B Objects")]
    public GameObject shipBIronSpawner;
    public GameObject shipBRumSpawner;
    public GameObject shipBPlugSpawner;
    public GameObject shipBFurnace;
    public GameObject shipBCraftingTable;
    public GameObject shipBCannonHolder;
    public GameObject shipBBarrel;
    public GameObject shipBTileManager;
    public GameObject shipBBarrelDown;

    /// <summary>
    /// Prompt prefabs spawned above a step's object; Approve, Check and CheckHole compare the
    /// prefab they are given by reference with the current step's prefab.
    /// </summary>
    [Header("Button Prefabs")]
    public GameObject PrefabX;
    public GameObject PrefabY;
    public GameObject PrefabA;
    public GameObject PrefabB;
    public GameObject PrefabLB;
    public GameObject PrefabRB;

    /// <summary>
    /// PopupA and PopupB are shown by Update while their ship has finished the group and waits for
    /// the other ship; StartPopup hides both.
    /// </summary>
    [Header("Random")]
    public GameObject PopupA;
    public GameObject PopupB;
    public GameObject ReadyPopup;

    public GameObject TutorialDone;

    /// <summary>
    /// Loaded into the cannons by OnFirstEnter for the plug, slime and incendiary groups.
    /// </summary>
    public Item SmokeRealItem;
    public Item SlimeRealItem;
    public Item IncendiaryRealItem;

    /// <summary>
    /// Static handle to the live component; Awake replaces it when a new one wakes.
    /// </summary>
    public static ButtonScript instance = null;

    /// <summary>
    /// Per-slot confirmation indicators indexed through reversePlayerPos; each Back press flips
    /// both X and V, so they show opposite states only if they start that way.
    /// </summary>
    public List<GameObject> X;
    public List<GameObject> V;
    /// <summary>
    /// World-space height added to the step object's position before it is turned into a screen
    /// point for the prompt.
    /// </summary>
    public float posY;

    /// <summary>
    /// Set by StartPopup and cleared by StopPopup.
    /// </summary>
    [HideInInspector]
    public bool activePopup;
    /// <summary>
    /// While true, Update does nothing and ReadyPopupCoroutine keeps waiting.
    /// </summary>
    [HideInInspector]
    public bool waitingPopup;

    public GameObject RecipeUi;
    public GameObject canvasPopup;

    /// <summary>
    /// If another instance already exists, its whole GameObject is destroyed and this one takes
    /// over, so the newest instance wins.
    /// </summary>
    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(instance.gameObject);
            instance = this;
        }
    }

    // Methods
    private void SwitchPlayers()
    {
        // Used by the drunken group: the two players on each ship trade world positions, slot 0
        // with 1 and slot 2 with 3.
        Vector3 v = getPlayer(0).transform.position;
        getPlayer(0).transform.position = getPlayer(1).transform.position;
        getPlayer(1).transform.position = v;

        v = getPlayer(2).transform.position;
        getPlayer(2).transform.position = getPlayer(3).transform.position;
        getPlayer(3).transform.position = v;

        // The same pairwise swap is applied to InGameManager.players at the pair's player numbers,
        // then to the controller colours and to playerControllers, so all these lists change
        // together.
        GameObject go = InGameManager.Instance.players[playerPosition[0]];
        GameObject go1 = InGameManager.Instance.players[playerPosition[1]];
        GameObject go2 = InGameManager.Instance.players[playerPosition[2]];
        GameObject go3 = InGameManager.Instance.players[playerPosition[3]];
        InGameManager.Instance.players[playerPosition[0]] = go1;
        InGameManager.Instance.players[playerPosition[1]] = go;
        InGameManager.Instance.players[playerPosition[2]] = go3;
        InGameManager.Instance.players[playerPosition[3]] = go2;

        Color c = GameManager.Instance.controllers[playerPosition[0]].GetColor();
        Color c1 = GameManager.Instance.controllers[playerPosition[1]].GetColor();
        Color c2 = GameManager.Instance.controllers[playerPosition[2]].GetColor();
        Color c3 = GameManager.Instance.controllers[playerPosition[3]].GetColor();
        GameManager.Instance.controllers[playerPosition[0]].SetColor(c1);
        GameManager.Instance.controllers[playerPosition[1]].SetColor(c);
        GameManager.Instance.controllers[playerPosition[2]].SetColor(c3);
        GameManager.Instance.controllers[playerPosition[3]].SetColor(c2);

        PlayerController p = playerControllers[0];
        PlayerController p1 = playerControllers[1];
        PlayerController p2 = playerControllers[2];
        PlayerController p3 = playerControllers[3];
        playerControllers[0] = p1;
        playerControllers[1] = p;
        playerControllers[2] = p3;
        playerControllers[3] = p2;

        // playerPosition is rebuilt from playerSide, which the swap does not touch.
        CreatePlayerArray();
    }
    private void CreatePlayerArray()
    {
        // Side-1 players fill slots 0 and 1 (ship A) and all others fill slots 2 and up (ship B),
        // in player order. For example, playerSide [2,1,1,2] gives playerPosition [1,2,0,3].
        int group1 = 0;
        int group2 = 2;
        for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            if (GameManager.Instance.playerSide[i] == 1)
                playerPosition[group1++] = i;
            else
                playerPosition[group2++] = i;
        }
        // Inverse map from player number to slot; for the example above reversePlayerPos becomes
        // [2,0,1,3].
        for (int i = 0; i < 4; i++)
            reversePlayerPos[playerPosition[i]] = i;
    }
    /// <summary>
    /// playerNumber is 1-based here, matching the input names "Back_1" to "Back_4".
    /// </summary>
    private static bool Back(int playerNumber)
    {
        return Input.GetButtonDown("Back_" + playerNumber.ToString()) == true;
    }
    /// <summary>
    /// Takes a slot, not a player number.
    /// </summary>
    private PlayerController getPlayer(int playerIndex)
    {
        return playerControllers[playerIndex];
    }
    /// <summary>
    /// Reuses an existing tutorial particle by switching it back on; otherwise adds a new effect of
    /// the given type.
    /// </summary>
    private void PlayerEffectAdd(PlayerController player, ParticleType effectParticles)
    {
        PlayerParticles pP = player.GetComponent<PlayerParticles>();
        if (pP != null && pP.EffectParticles != null && pP.EffectParticles.ContainsKey(ParticleType.tutorialParticles) &&
            pP.EffectParticles[ParticleType.tutorialParticles] != null && pP.EffectParticles[ParticleType.tutorialParticles].gameObject != null)
            pP.EffectParticles[ParticleType.tutorialParticles].gameObject.SetActive(true);
        else
            pP.AddNewEffectParticle(effectParticles, 0f);
    }
    /// <summary>
    /// Does nothing when the player has no tutorial particle or it has already been destroyed.
    /// </summary>
    private void PlayerEffectRemove(PlayerController player)
    {
        PlayerParticles pP = player.GetComponent<PlayerParticles>();
        if (pP.EffectParticles == null || !pP.EffectParticles.ContainsKey(ParticleType.tutorialParticles))
            return;
        if (pP.EffectParticles[ParticleType.tutorialParticles] == null || pP.EffectParticles[ParticleType.tutorialParticles].gameObject == null)
            return;
        pP.EffectParticles[ParticleType.tutorialParticles].gameObject.SetActive(false);
    }
    /// <summary>
    /// The ship is playerIndex / 2, and permission comes from the current step's players array
    /// indexed by real player number. For example, slot 3 reads players[playerPosition[3]] of ship
    /// B's step current[1].
    /// </summary>
    private void RefreshPlayer(int playerIndex)
    {
        PlayerEffectRemove(getPlayer(playerIndex));
        getPlayer(playerIndex).isAbleToInteract = tutorialList[group][current[playerIndex / 2]].players[playerPosition[playerIndex]];
        // make exception -> for repairing - can everybody repair
        if (group == treasure || group == recipes)
            getPlayer(playerIndex).isAbleToInteract = true;
        if (getPlayer(playerIndex).isAbleToInteract)
            PlayerEffectAdd(getPlayer(playerIndex), ParticleType.tutorialParticles);
    }
    /// <summary>
    /// Forging counts as finishing the current step of that ship.
    /// </summary>
    public void ForgeDone(int shipIndex)
    {
        if (tutorialManager.tutorial)
        {
            DeleteSlider(shipIndex);
            current[shipIndex]++;
        }
    }
    /// <summary>
    /// Uses scaled time, so the reload waits while the game runs.
    /// </summary>
    IEnumerator LoadCannon(int shipIndex, Item ownedItem)
    {
        yield return new WaitForSeconds(0.5f);
        if (shipIndex == 0)
            shipACannonHolder.GetComponent<CannonScript>().ownedItem = ownedItem;
        else
            shipBCannonHolder.GetComponent<CannonScript>().ownedItem = ownedItem;
    }
    public void ShootInWater(int shipIndex, Item ownedItem)
    {
        if (!tutorialManager.tutorial)
            return;
        // Rewinding by two makes the ship repeat its two previous steps, and the cannon is
        // reloaded half a second later so it can fire again.
        current[shipIndex] -= 2;
        StartCoroutine(LoadCannon(shipIndex, ownedItem));
    }
    /// <summary>
    /// Outside the tutorial every action is allowed; inside it, the action is allowed if it matches
    /// either ship's current step.
    /// </summary>
    public bool Approve(GameObject obj, GameObject prefab)
    {
        return (active(0, obj, prefab) || active(1, obj, prefab));
    }
    bool active(int shipIndex, GameObject obj, GameObject prefab)
    {
        if (!tutorialManager.tutorial)
            return true;
        // A ship that has finished its list for the group never approves, which also keeps the
        // index below from going past the end.
        if (current[shipIndex] == tutorialList[group].list.Count)
            return false;
        // A step only matches while its prompt exists, so actions taken before the prompt appears
        // are refused.
        if (target[shipIndex] != null && tutorialList[group][current[shipIndex]].objects[shipIndex] == obj && tutorialList[group][current[shipIndex]].prefab == prefab)
            return true;
        return false;
    }
    /// <summary>
    /// Advances the ship only when the object and prefab match its current step and the prompt is
    /// on screen.
    /// </summary>
    public void Check(int shipIndex, GameObject obj, GameObject prefab)
    {
        if (tutorialManager.tutorial && target[shipIndex] != null && tutorialList[group][current[shipIndex]].objects[shipIndex] == obj && tutorialList[group][current[shipIndex]].prefab == prefab)
        {
            DeleteSlider(shipIndex);
            current[shipIndex]++;
        }
    }
    public void CheckHole(int shipIndex, GameObject obj, GameObject prefab)
    {
        if (tutorialManager.tutorial && target[shipIndex] != null && tutorialList[group][current[shipIndex]].objects[shipIndex] == obj && tutorialList[group][current[shipIndex]].prefab == prefab)
        {
            DeleteSlider(shipIndex);
            // Once repaired, the hole goes back to the fictional placeholder so the next repair
            // step waits for a new BreakTile.
            hole[shipIndex] = fictional;
            current[shipIndex]++;
        }
    }
    public bool AbleToDrop()
    {
        // Outside the tutorial dropping is always allowed; inside it, the ableToDrop flag decides.
        return !tutorialManager.tutorial || ableToDrop;
    }
    public bool AbleToEat()
    {
        return !tutorialManager.tutorial || ableToEat;
    }
    /// <summary>
    /// Counts Eat calls; every second call clears ableToEat and starts counting again.
    /// </summary>
    int cnt;
    /// <summary>
    /// Each call advances the ship even though eating is blocked only after the second call.
    /// </summary>
    public void Eat(int shipIndex, int playerNumber)
    {
        if (!tutorialManager.tutorial)
            return;
        cnt++;
        // safe guard, so only one player can eat 
        if (cnt == 2)
        {
            cnt = 0;
            ableToEat = false;
        }
        DeleteSlider(shipIndex);
        current[shipIndex]++;
    }
    public void BreakTile(int shipIndex, GameObject obj)
    {
        // Records the broken object, which Update puts into the next step that targets the
        // fictional placeholder.
        if (tutorialManager.tutorial)
            hole[shipIndex] = obj;
    }
    void DeleteSlider(int index)
    {
        // Destroying the prompt lets Update spawn the next one once Unity reports target as null.
        Destroy(target[index].gameObject);
        // Both players on the ship lose interaction until RefreshPlayer grants it for the next
        // step.
        InGameManager.Instance.players[playerPosition[2 * index]].GetComponent<PlayerController>().isAbleToInteract = false;
        InGameManager.Instance.players[playerPosition[1 + 2 * index]].GetComponent<PlayerController>().isAbleToInteract = false;
    }

    public void DisableCanvas()
    {
        canvasPopup.SetActive(false);
    }

    void StartPopup(int index)
    {
        // Clears the tutorial highlight from every existing player while the popup is shown.
        for (int i = 0; i < 4; i++)
            if (InGameManager.Instance.players[i] != null)
                PlayerEffectRemove(InGameManager.Instance.players[i].GetComponent<PlayerController>());
        PopupA.SetActive(false);
        PopupB.SetActive(false);
        // Pauses scaled time, so gameplay and WaitForSeconds timers stop until StopPopup.
        Time.timeScale = 0f;
        startedEnable = false;
        activePopup = true;
        waitingPopup = true;
        // The popup closes either after a fixed real-time delay or once every counted player
        // presses Back.
        if (!waitForButtonPress)
            StartCoroutine(WaitForDisable());
        else
            StartCoroutine(WaitForButtonPress());
    }

    void StopPopup()
    {
        // Resumes time and lets Update continue with the current group.
        Time.timeScale = 1f;
        activePopup = false;
        waitingPopup = false;
    }

    private void Start()
    {
        waitForButtonPress = false;
        playerCount = 0;
        tutorialManager = TutorialManager.Instance;
        current = new int[2];
        target = new GameObject[2];
        // Placeholder objects put far out of view; steps that target fictional wait until a real
        // object is recorded, and fictional2 marks the panel step.
        fictional = new GameObject("Fictional");
        fictional.transform.position = new Vector3(0, 1000000, 0);
        fictional2 = new GameObject("Fictional2");
        fictional2.transform.position = new Vector3(0, 1000000, 0);
        hole = new GameObject[2];
        hole[0] = hole[1] = fictional;
        playerControllers = new PlayerController[4];
        Popup = new GameObject[2];
        Popup[0] = PopupA;
        Popup[1] = PopupB;
        createdTutorial = false;
        // One confirmation flag per player number, 0 or 1.
        confirmed = new int[4];
        confirmedCount = 0;
        group = 0;
        // Applies any setup for group 0 before the popup is shown.
        OnFirstEnter();
        current[0] = current[1] = 0;
        if (tutorialManager.tutorial)
        {
            StartPopup(group);
        }
    }
    private void Update()
    {
        if (createdTutorial)
        {
            // Does nothing when neither tutorial nor final stage is active, while a popup or a
            // group change is in progress, or after the last group.
            if ((!tutorialManager.tutorial && !tutorialManager.finalStage) || waitingPopup || startedEnable || group >= tutorialList.Count)
                return;
            // Both ships done: wait, then move to the next group.
            if (current[0] == tutorialList[group].list.Count && current[1] == tutorialList[group].list.Count)
            {
                StartCoroutine(WaitForEnable());
                return;
            }

            for (int i = 0; i < 2; i++)
            {
                // This ship waits on its popup until the other ship finishes.
                if (current[i] == tutorialList[group].list.Count)
                {
                    Popup[i].SetActive(true);
                    continue;
                }
                // A placeholder step takes on whatever object BreakTile last recorded for this
                // ship; until then hole is still fictional and no prompt is spawned.
                if (tutorialList[group][current[i]].objects[i] == fictional)
                {
                    tutorialList[group][current[i]].objects[i] = hole[i];
                }
                // A new prompt is spawned only when none exists, so this block runs once per step.
                if (target[i] == null && tutorialList[group][current[i]].objects[i] != fictional)
                {
                    RefreshPlayer(2 * i);
                    RefreshPlayer(1 + 2 * i);

                    if (InGameManager.Instance.eventsUi != null)
                    {
                        // The prompt is a UI child of eventsUi, placed at the object's screen
                        // position raised by posY.
                        target[i] = Instantiate(tutorialList[group][current[i]].prefab, InGameManager.Instance.eventsUi.transform);
                        target[i].transform.position =
                        Camera.main.WorldToScreenPoint(tutorialList[group][current[i]].objects[i].transform.position + Vector3.up * posY);
                        // Adds the pixel offset from sign: up by its first value and right by its
                        // second.
                        target[i].transform.position += Vector3.up * (sign(tutorialList[group][current[i]].objects[i], i)).first +
                        Vector3.right * (sign(tutorialList[group][current[i]].objects[i], i)).second;
                    }


                }
            }
        }
        else if (InGameManager.Instance.players[0] != null)
        {
            // First-time setup runs once player objects exist and tutorial mode is on.
            if (!tutorialManager.tutorial)
                return;
            for (int i = 0; i < 4; i++)
            {
                // Counts active controllers; the ready and button-press waits need this many
                // confirmations.
                InGameManager.Instance.players[i].GetComponent<PlayerController>().canMove = true;
                if (!GameManager.Instance.controllers[i].GetInactive())
                {
                    playerCount++;
                }
            }
            // Slot maps must exist before CreateTutorial, which reads playerPosition to build
            // every step.
            playerPosition = new int[GameManager.Instance.numberOfPlayers];
            reversePlayerPos = new int[4];
            CreatePlayerArray();
            CreateTutorial();
        }
    }
    bool waitForButtonPress;
    IEnumerator WaitForEnable()
    {
        // Waits 1.5 seconds, or 3 seconds if ship A's last finished step was the cannon shot
        // prompt, so the shot can finish first.
        float time = 1.5f;
        if (tutorialList[group][current[0] - 1].objects[0] == shipACannonHolder && tutorialList[group][current[0] - 1].prefab == PrefabX)
            time = 3f;
        // Blocks Update from starting this coroutine again during the wait.
        startedEnable = true;
        yield return new WaitForSeconds(time);
        // A ship may have been rewound during the wait, for example by ShootInWater; in that case
        // the group stays and Update resumes.
        if (current[0] != tutorialList[group].list.Count || current[1] != tutorialList[group].list.Count)
            startedEnable = false;
        else
        {
            group++;
            // The step counters are reset before OnFirstEnter so setup that marks a ship finished,
            // as the plug group does, is not undone.
            current[0] = current[1] = 0;
            OnFirstEnter();
            StartPopup(group);
        }
    }
    IEnumerator WaitForDisable()
    {
        // Real time is needed because StartPopup set timeScale to 0, which would stop a scaled
        // wait.
        yield return new WaitForSecondsRealtime(3f);
        StopPopup();
    }
    IEnumerator ReadyPopupCoroutine()
    {
        // Starts only after the group's intro popup has closed.
        while (waitingPopup)
        {
            yield return null;
        }
        while (confirmedCount < playerCount)
        {
            for (int i = 1; i <= 4; i++)
            {
                if (Back(i))
                {
                    // Back toggles a player's confirmation, so confirmedCount goes up on the first
                    // press and down on the second.
                    if (confirmed[i - 1] == 0)
                        confirmedCount++;
                    else
                        confirmedCount--;
                    X[reversePlayerPos[i - 1]].SetActive(!X[reversePlayerPos[i - 1]].activeInHierarchy);
                    V[reversePlayerPos[i - 1]].SetActive(!V[reversePlayerPos[i - 1]].activeInHierarchy);
                    confirmed[i - 1] = 1 - confirmed[i - 1];
                }
            }
            yield return null;
        }
        for (int i = 0; i < 4; i++)
        {
            confirmed[i] = 0;
        }
        confirmedCount = 0;
        // Both counters are set to 1 rather than 0.
        current[0] = current[1] = 1;
        ReadyPopup.SetActive(false);
    }
    IEnumerator WaitForButtonPress()
    {
        while (confirmedCount < playerCount)
        {
            for (int i = 1; i <= 4; i++)
            {
                if (Back(i))
                {
                    // Confirmation is one-way here: only a player's first press adds to the count.
                    confirmedCount += 1 - confirmed[i - 1];
                    confirmed[i - 1] = 1;
                }
            }
            yield return null;
        }
        for (int i = 0; i < 4; i++)
        {
            confirmed[i] = 0;
        }
        confirmedCount = 0;
        StopPopup();
    }

    /// <summary>
    /// Prompts over a crafting table are shifted 20 pixels down; every other object gets no offset.
    /// </summary>
    Pair sign(GameObject obj, int index)
    {
        if (obj.GetComponent<CraftingTableScript>() != null)
        {
            return new Pair(-20, 0);
        }
        return new Pair(0, 0);
    }
    /// <summary>
    /// active and inactive arguments are player numbers, not slots; each step lets one player per
    /// ship interact and blocks the other.
    /// </summary>
    Tuple makeTuple(GameObject shipAobj, int active1, int inactive1, GameObject shipBobj, int active2, int inactive2, GameObject _prefab)
    {
        Tuple tupleObj = new Tuple();
        tupleObj.objects[0] = shipAobj;
        tupleObj.objects[1] = shipBobj;
        tupleObj.players[active1] = true;
        tupleObj.players[inactive1] = false;
        tupleObj.players[active2] = true;
        tupleObj.players[inactive2] = false;
        tupleObj.prefab = _prefab;
        return tupleObj;
    }
    /// <summary>
    /// Building blocks edited in the inspector; CreateTutorial maps each one to its objects,
    /// allowed players and prompt.
    /// </summary>
    public enum TutorialInstructions
    {
        IronSpawnerPickUp,
        RumSpawnerPickUp,
        PlugSpawnerPickUp,
        BarrelDown,
        BarrelUp,
        FurnacePlace,
        FurnaceBeforePickUp,
        FurnacePickUp,
        FurnaceInteract,
        CraftingPlace,
        CraftingPickUp,
        CraftingInteract,
        CannonPlace,
        CannonShoot,
        RepairTile,
        RepairFire,
        RepairTreasure,
        ConsumableUp,
        ConsumableDown,
        PanelInteract
    }
    private void CreateTutorial()
    {
        // Set first so Update never calls this again, because Dictionary.Add throws on keys that
        // already exist.
        createdTutorial = true;
        for (int i = 0; i < 4; i++)
        {
            // Fills playerControllers by slot from the current slot map.
            playerControllers[i] = InGameManager.Instance.players[playerPosition[i]].GetComponent<PlayerController>();
        }
        // since I can't infer objects from prefabs, sad...
        // save these tuples for later
        tutorialActions.Add(TutorialInstructions.IronSpawnerPickUp, makeTuple(shipAIronSpawner, playerPosition[1], playerPosition[0], shipBIronSpawner, playerPosition[3], playerPosition[2], PrefabA));
        tutorialActions.Add(TutorialInstructions.RumSpawnerPickUp, makeTuple(shipARumSpawner, playerPosition[1], playerPosition[0], shipBRumSpawner, playerPosition[3], playerPosition[2], PrefabA));
        tutorialActions.Add(TutorialInstructions.PlugSpawnerPickUp, makeTuple(shipAPlugSpawner, playerPosition[0], playerPosition[1], shipBPlugSpawner, playerPosition[2], playerPosition[3], PrefabA));
        tutorialActions.Add(TutorialInstructions.BarrelDown, makeTuple(shipABarrel, playerPosition[1], playerPosition[0], shipBBarrel, playerPosition[3], playerPosition[2], PrefabA));
        tutorialActions.Add(TutorialInstructions.BarrelUp, makeTuple(shipABarrel, playerPosition[0], playerPosition[1], shipBBarrel, playerPosition[2], playerPosition[3], PrefabA));
        tutorialActions.Add(TutorialInstructions.FurnacePlace, makeTuple(shipAFurnace, playerPosition[0], playerPosition[1], shipBFurnace, playerPosition[2], playerPosition[3], PrefabA));
        // Steps built on the fictional placeholder get a real target at run time from BreakTile
        // through hole.
        tutorialActions.Add(TutorialInstructions.FurnaceBeforePickUp, makeTuple(fictional, playerPosition[1], playerPosition[0], fictional, playerPosition[3], playerPosition[2], PrefabX));
        tutorialActions.Add(TutorialInstructions.FurnacePickUp, makeTuple(shipAFurnace, playerPosition[0], playerPosition[1], shipBFurnace, playerPosition[2], playerPosition[3], PrefabA));
        tutorialActions.Add(TutorialInstructions.FurnaceInteract, makeTuple(shipAFurnace, playerPosition[0], playerPosition[1], shipBFurnace, playerPosition[2], playerPosition[3], PrefabX));
        tutorialActions.Add(TutorialInstructions.CraftingPlace, makeTuple(shipACraftingTable, playerPosition[0], playerPosition[1], shipBCraftingTable, playerPosition[2], playerPosition[3], PrefabA));
        tutorialActions.Add(TutorialInstructions.CraftingPickUp, makeTuple(shipACraftingTable, playerPosition[0], playerPosition[1], shipBCraftingTable, playerPosition[2], playerPosition[3], PrefabA));
        tutorialActions.Add(TutorialInstructions.CraftingInteract, makeTuple(shipACraftingTable, playerPosition[0], playerPosition[1], shipBCraftingTable, playerPosition[2], playerPosition[3], PrefabX));
        tutorialActions.Add(TutorialInstructions.CannonPlace, makeTuple(shipACannonHolder, playerPosition[1], playerPosition[0], shipBCannonHolder, playerPosition[3], playerPosition[2], PrefabA));
        tutorialActions.Add(TutorialInstructions.CannonShoot, makeTuple(shipACannonHolder, playerPosition[1], playerPosition[0], shipBCannonHolder, playerPosition[3], playerPosition[2], PrefabX));
        tutorialActions.Add(TutorialInstructions.RepairTile, makeTuple(fictional, playerPosition[1], playerPosition[0], fictional, playerPosition[3], playerPosition[2], PrefabX));
        tutorialActions.Add(TutorialInstructions.RepairFire, makeTuple(fictional, playerPosition[1], playerPosition[0], fictional, playerPosition[3], playerPosition[2], PrefabX));
        tutorialActions.Add(TutorialInstructions.RepairTreasure, makeTuple(fictional, playerPosition[1], playerPosition[0], fictional, playerPosition[3], playerPosition[2], PrefabX));
        // Consumable steps point at the player objects themselves, so the prompt hovers over the
        // player.
        tutorialActions.Add(TutorialInstructions.ConsumableUp, makeTuple(InGameManager.Instance.players[playerPosition[0]], playerPosition[0], playerPosition[1], InGameManager.Instance.players[playerPosition[2]], playerPosition[2], playerPosition[3], PrefabX));
        tutorialActions.Add(TutorialInstructions.ConsumableDown, makeTuple(InGameManager.Instance.players[playerPosition[1]], playerPosition[1], playerPosition[0], InGameManager.Instance.players[playerPosition[3]], playerPosition[3], playerPosition[2], PrefabX));
        // The panel step uses fictional2 as both object and prefab.
        tutorialActions.Add(TutorialInstructions.PanelInteract, makeTuple(fictional2, playerPosition[1], playerPosition[0], fictional2, playerPosition[3], playerPosition[2], fictional2));
        // prepare and save tutorial actions
        for (int i = 0; i < tutorial.Count; i++)
        {
            // Skipped groups are left out, so group indices count only the groups that are kept.
            if (tutorial[i].skipThis)
                continue;
            list = new TupleListWrapper();
            for (int j = 0; j < tutorial[i].list.Count; j++)
            {
                list.list.Add(tutorialActions[tutorial[i][j]]);
            }
            tutorialList.Add(list);
        }
    }
    private void OnFirstEnter()
    {
        // Loads smoke into ship A's cannon and marks ship A finished, so only ship B plays this
        // group.
        if (group == plug)
        {
            shipACannonHolder.GetComponent<CannonScript>().ownedItem = SmokeRealItem;
            current[0] = tutorialList[group].list.Count;
        }
        if (group == drunken)
            SwitchPlayers();
        if (group == treasure)
        {
            // Hides the barrel-down objects and puts dynamite into tile (3, 0) on both ships for
            // the treasure group.
            shipABarrelDown.SetActive(false);
            shipBBarrelDown.SetActive(false);
            shipATileManager.GetComponent<ShipTileManager>().RefreshTile(3, 0, Tiles.Dynamite);
            shipBTileManager.GetComponent<ShipTileManager>().RefreshTile(3, 0, Tiles.Dynamite);
        }
        if (group == slime)
        {
            shipACannonHolder.GetComponent<CannonScript>().ownedItem = SlimeRealItem;
            shipBCannonHolder.GetComponent<CannonScript>().ownedItem = SlimeRealItem;
        }
        if (group == incendiary)
        {
            shipACannonHolder.GetComponent<CannonScript>().ownedItem = IncendiaryRealItem;
            shipBCannonHolder.GetComponent<CannonScript>().ownedItem = IncendiaryRealItem;
        }
        // Ends the guided steps: the recipe UI and ready popup are shown, tutorial mode is turned
        // off in favour of the final stage, and every player can interact with the highlight
        // removed.
        if (group == recipes)
        {
            RecipeUi.SetActive(true);
            ReadyPopup.SetActive(true);
            tutorialManager.tutorial = false;
            tutorialManager.finalStage = true;
            for (int i = 0; i < 4; i++)
            {
                getPlayer(i).isAbleToInteract = true;
                PlayerEffectRemove(getPlayer(i));
            }
            StartCoroutine(ReadyPopupCoroutine());
        }
    }

    /// <summary>
    /// Indices into tutorialList, set in the inspector, that turn on the setup for special groups
    /// in OnFirstEnter and the free-interaction rule in RefreshPlayer.
    /// </summary>
    public int treasure = 212101010;
    public int drunken = 212101010;
    public int slime = 212101010;
    public int incendiary = 212101010;
    public int recipes = 212101010;
    public int plug = 212101010;
    /// <summary>
    /// Index of the group now being played in tutorialList.
    /// </summary>
    private int group;
    /// <summary>
    /// Step index for each ship within the current group; equal to the list count when that ship is
    /// done.
    /// </summary>
    private int[] current;

    /// <summary>
    /// Groups of instructions in play order; groups marked skipThis are left out.
    /// </summary>
    [Header("Edit instructions here")]
    public List<TutorialInstructionsWrapper> tutorial = new List<TutorialInstructionsWrapper>();

    /// <summary>
    /// Built from tutorial by CreateTutorial; one list of steps per group that is kept.
    /// </summary>
    [HideInInspector]
    public List<TupleListWrapper> tutorialList = new List<TupleListWrapper>();

    public Dictionary<TutorialInstructions, Tuple> tutorialActions = new Dictionary<TutorialInstructions, Tuple>();

    bool createdTutorial;
    TupleListWrapper list;

    /// <summary>
    /// True from the start of WaitForEnable until it ends or the group moves on.
    /// </summary>
    bool startedEnable;

    /// <summary>
    /// Number of players who have confirmed, checked against playerCount.
    /// </summary>
    int confirmedCount;
    int[] confirmed;

    int playerCount;

    /// <summary>
    /// Only read while the tutorial is on; outside it, dropping and eating are always allowed.
    /// </summary>
    bool ableToDrop;
    bool ableToEat;

    GameObject fictional;
    GameObject fictional2;
    TutorialManager tutorialManager;
    /// <summary>
    /// Prompt spawned for each ship's current step, or null when none is shown.
    /// </summary>
    GameObject[] target;
    /// <summary>
    /// Last broken object for each ship, or fictional when none is waiting for repair.
    /// </summary>
    GameObject[] hole;
    GameObject[] Popup;

    /// <summary>
    /// Indexed by slot; SwitchPlayers swaps the entries in each pair.
    /// </summary>
    PlayerController[] playerControllers;
    int[] playerPosition;
    int[] reversePlayerPos;
    // [0] right player at ship A, [1] left player at ship A
    // [2] right player at ship B, [3] left player at ship B
}
/// <summary>
/// Hides its assigned popup canvas when DestroyPopUp is called.
/// </summary>
public class DestroyPopup : MonoBehaviour
{

    public GameObject CanvasPopUp;
    
    public void DestroyPopUp()
    {
        CanvasPopUp.SetActive(false);
    }
   
    
}
