/*
 * Makes a damaged ship tile that players repair, or extinguish when it is on fire, by interacting
 * with it repeatedly. Each DoAction adds progress, and once progress has reached repairCount the
 * next action gives the ship's team 100 repair points and has the parent ShipTileManager swap in
 * replaceTile. Trigger enter and exit keep a count of nearby players, which sets how much each
 * action adds. Update pushes progress to the slider and runs a hint timer that is fed by
 * SetHighLight calls.
 */
using UnityEngine;

public class ShipTileBroken : Interactable
{
    public Tiles replaceTile;

    [Header("Repair proprieties")]
    public float repairCount = 3;
    public float repairMultiplier = 1;
    public float timeForShowHints = 3f;
    [Header("Debug info")]
    public float progress;

    private ButtonScript buttonManager;
    private int shipIndex;
    private ShipTileManager shipTileManager;
    private ShipTile shipTile;
    private Progress progressScript;
    private int playerCount;
    private float time;
    private float auxTime;
    private int itCanInteract;
    private bool isShowingHint;

    private SoundManager soundManager;
    private AudioSource audioSource;
    private ShipTileFire fireTile;
    private bool isTaunt;

    // Start is called before the first frame update
    void Start()
    {
        // On taunt tiles, repairing still advances progress but never credits the Carpenter stat.
        isTaunt = GetComponent<ShipTileTaunt>() != null;
        // Reference button script
        buttonManager = ButtonScript.instance;
        // Loop back from the current hole to the root to find the index of the ship
        shipIndex = this.transform.root.name == "ShipB" ? 1 : 0;

        // Get all the component we'll need
        progressScript = GetComponent<Progress>();
        soundManager = SoundManager.Instance;
        shipTileManager = GetComponentInParent<ShipTileManager>();
        shipTile = GetComponent<ShipTile>();

        for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            if (InGameManager.Instance.players[i] != null && InGameManager.Instance.players[i].GetComponent<PlayerController>().isInactive)
            {
                // Halves once, rounds and floors at 2, so 3 becomes RoundToInt(1.5)=2, 8 becomes
                // 4. The break keeps several inactive players from halving it again.
                repairCount = Mathf.Max(2, Mathf.RoundToInt(repairCount / 2f));
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        progressScript.SetSliderValue(GetProgress());
        CheckInterectionForTime();
    }

    public float GetProgress()
    {
        // Can exceed 1 when repairMultiplier overshoots, e.g. progress 2 plus multiplier 2 with
        // repairCount 3 gives 4/3.
        return progress / repairCount;
    }

    public override bool DoAction(GameObject player)
    {
        // Completion happens on the action after progress reaches repairCount, not on the action
        // that reaches it.
        if (progress < repairCount)
        {
            // Reset Hints
            ResetHints();

            // LOL, THIS IS TERRIBLE BUT IT WORKS, KINDA
            if (soundManager)
            {
                fireTile = gameObject.GetComponent<ShipTileFire>();
                if (fireTile)
                {
                    audioSource = soundManager.PlaySoundAtGameObject("Splash", gameObject, false);
                }
                else
                {
                    audioSource = soundManager.PlaySoundAtGameObject("Repair", gameObject, false, 0.5f);
                }
            }

            // With two or more players inside the trigger, each action adds repairMultiplier. The
            // stat credit is capped at the remaining work, e.g. repairCount 3, progress 2.5,
            // multiplier 1 credits 0.5/3.
            if (playerCount > 1)
            {
                if (!isTaunt)
                {
                    if (repairCount - progress >= repairMultiplier)
                    {
                        GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Carpenter, player.GetComponent<PlayerController>().playerNumber, repairMultiplier / repairCount);
                    }
                    else
                    {
                        GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Carpenter, player.GetComponent<PlayerController>().playerNumber, (repairCount - progress) / repairCount);
                    }
                }
                progress += repairMultiplier;
            }
            else
            {
                if (!isTaunt)
                {
                    // A lone player always adds exactly 1 and is credited 1/repairCount.
                    GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Carpenter, player.GetComponent<PlayerController>().playerNumber, 1 / repairCount);
                }
                progress += 1;
            }
        }
        else if (progress >= repairCount)
        {
            GameManager.Instance.teamScore[shipIndex][(int)GameManager.ScoreType.repair] += 100;
            RepairSelf();
        }

        // The animation and particles play on every action, including the one that completes the
        // repair.
        if (shipTile.tileType == Tiles.Fire)
        {
            player.GetComponent<PlayerController>().DoExtinguishAnimation();
        }
        else if (shipTile.tileType == Tiles.BarrelBroken)
        {
            player.GetComponent<PlayerController>().DoRepairAnimation();
            ParticleSystemManager.GetInstance().MakeParticles(ParticleType.craftingParticles, transform, Vector3.up, 0.5f);
        }
        else if (shipTile.tileType == Tiles.Broken || shipTile.tileType == Tiles.Dynamite)
        {
            player.GetComponent<PlayerController>().DoRepairAnimation();
            ParticleSystemManager.GetInstance().MakeParticles(ParticleType.craftingParticles, transform, Vector3.up / 2, 0.5f);
        }
        
        return true;
    }

    public override Item Get()
    {
        return null;
    }

    public override bool Place(Item given)
    {
        return false;
    }

    public override void SetHighLight(Item playerHeldItem)
    {
        if (playerHeldItem == null)
        {
            // Counts highlight calls made while the player's hands are empty.
            // CheckInterectionForTime reads this as calls per 0.2 s window.
            itCanInteract++;
            base.SetHighLight(playerHeldItem);
        }
    }

    private void ResetHints()
    {
        this.time = 0;
        itCanInteract = 0;
        auxTime = 0;
        isShowingHint = false;
        this.GetComponent<Progress>().UnShowButton();
    }

    private void ShowHint()
    {
        if (highlighted)
        {
            this.GetComponent<Progress>().ShowButton(ButtonType.SQUARE);
        }
    }

    private void CheckInterectionForTime()
    {
        // The hint is shown once, after time passes timeForShowHints. isShowingHint blocks repeats
        // until ResetHints.
        if (time > timeForShowHints && !isShowingHint)
        {
            ShowHint();
            isShowingHint = true;
        }

        if (itCanInteract > 0)
        {
            this.time += Time.deltaTime;
            auxTime += Time.deltaTime;
            // Fewer than 9 highlight calls in a 0.2 s window counts as the player having left, and
            // everything is reset. Otherwise a new window starts, and time keeps accumulating
            // toward the hint.
            if (auxTime > 0.2f)
            {
                if (itCanInteract < 9)
                {
                    ResetHints();
                }
                else
                {
                    itCanInteract = 1;
                    auxTime = 0;
                }
            }
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Counts colliders tagged Player, so the multiplier path applies while two or more are
            // overlapping.
            playerCount++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            playerCount--;
        }
    }

    public void RepairSelf()
    {
        if (GameManager.Instance.cheatsOn)
        {
            Debug.Log("Called RefreshTile after repairing");
        }
        shipTileManager.RefreshTile(shipTile.row, shipTile.column, replaceTile);
    }

    private void OnDestroy()
    {
        this.GetComponent<Progress>().DeleteSlider();
        this.GetComponent<Progress>().DeleteHints();
        // Tells the button script that this hole is gone, using the ship index worked out in
        // Start.
        buttonManager.CheckHole(shipIndex, this.gameObject, buttonManager.PrefabX);
    }
}
