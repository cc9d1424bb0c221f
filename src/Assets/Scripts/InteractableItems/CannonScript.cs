/*
 * Lets one player load a deliverable item into a ship's cannon, aim it and fire it, with a
 * cooldown afterward. Place loads the item, and the first DoAction locks the player in place,
 * spawns a crosshair that sweeps back and forth along the cannon's line, and starts the fuse. A
 * second DoAction calls Shoot, which frees the player; after an optional fuse delay, Update
 * resolves a target tile through FindTarget and hands the item to ProjectileDeliverySystem. With
 * targeting off, the shot fires by itself once the fuse timer runs out. Firing, ResetCannon,
 * DisableFunctionality and SetCooldown all share the isFiring, ownedItem, playerUsingCannon and
 * cooldown fields, and each clears them in its own way.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class CannonScript : Interactable
{
    /// <summary>
    /// 1 when the root object is named ShipB, otherwise 0; set in Start and passed to every
    /// ButtonScript call.
    /// </summary>
    private int shipIndex;
    public ButtonScript buttonManager;

    /// <summary>
    /// Fuse length in seconds. It is the countdown after Shoot when the delay is on, or the whole
    /// wait before an untargeted shot.
    /// </summary>
    [SerializeField]
    private float defaultTimer = 3.0f;

    public bool delayEnabled = true;
    public bool isTargetingEnabled = true;
    /// <summary>
    /// Set by Shoot; while true, Update freezes the crosshair and counts currentFiringTimer down.
    /// </summary>
    [Header("Delay - I am telling you this is shit")]
    private bool delayStarted = false;

    [SerializeField]
    private float crosshairSpeed = 5.0f;
    private Vector3 crosshairSpawnOffset;
    private Vector3 crosshairStartPosition;
    private Vector3 crosshairEndPosition;
    /// <summary>
    /// Direction of the crosshair sweep: true heads away from the cannon, false heads back toward
    /// its tip.
    /// </summary>
    private bool isCrosshairApproaching = true;
    /// <summary>
    /// How far short of the TileRowHitbox hit point the far end of the sweep stops: one tile
    /// length.
    /// </summary>
    private float crosshairFarOffset = ShipTile.tileLength * 1.0f;
    private float raycastLength = 30.0f;
    private Quaternion crosshairBaseRotation = Quaternion.Euler(90, 0, 0);
    /// <summary>
    /// Passed to ShipTileManager.GetAreaOfEffect; FindTarget tries its negation before the value
    /// itself.
    /// </summary>
    private bool targetRepairable = true;

    private float currentFiringTimer;
    /// <summary>
    /// True from the first DoAction until the shot resolves or is aborted; it blocks Get and routes
    /// the next DoAction to Shoot.
    /// </summary>
    private bool isFiring = false;

    public bool enabledTorch;

    public ParticleSystem fire;
    public ParticleSystem smoke;
    /// <summary>
    /// Overwritten in Start with the fire and smoke systems' own rates; ToggleFuzeParticles
    /// restores these when the fuse turns on.
    /// </summary>
    [SerializeField]
    private ParticleSystem.MinMaxCurve fireEmissionOverTime = 2.0f;
    [SerializeField]
    private ParticleSystem.MinMaxCurve smokeEmissionOverTime = 8.0f;
    public GameObject crosshair;
    private GameObject crosshairInstance;
    private TrajectoryRenderer trajectoryRenderer;
    private Animator animator;

    public GameObject plug;

    public SoundManager soundManager;
    public AudioSource fuse;
    public AudioSource cork;

    [SerializeField]
    private bool cooldownEnabled = false;

    /// <summary>
    /// Replaced by the fired item's cooldown at each shot and used as the denominator of the
    /// progress bar.
    /// </summary>
    [SerializeField]
    private float cooldownTime;

    private bool onCooldown = false;

    private float currentCooldown = 0f;

    [SerializeField]
    private Transform cannonTip;

    private ProgressRadialBar progressScript;

    /// <summary>
    /// The player who is aiming, or null when no one holds the cannon.
    /// </summary>
    private GameObject playerUsingCannon;

    private bool showHints;
    public float timeForShowingTheHint = 3.0f;
    /// <summary>
    /// Hint bookkeeping: time counts how long the cannon has stayed highlightable, auxTime measures
    /// 0.2 s windows, itCanInteract counts qualifying SetHighLight calls, and isShowingHint keeps
    /// the hint from being shown twice.
    /// </summary>
    float time;
    float auxTime;
    int itCanInteract;
    bool isShowingHint;

    public override bool DoAction(GameObject player = null)
    {
        // Only the player already aiming can use the cannon; anyone else is refused and no state
        // changes.
        if (playerUsingCannon != null && playerUsingCannon != player)
        {
            return false;
        }
        playerUsingCannon = player;
        // A second press while aiming fires and credits the Canoneer stat. With targeting off the
        // shot is automatic, so pressing again does nothing.
        if (isFiring)
        {
            if (isTargetingEnabled)
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Canoneer, player.GetComponent<PlayerController>().playerNumber, 1f);
                Shoot();
                return true;
            }
            return false;
        }
        // Each refusal below clears playerUsingCannon again, because it was set above before these
        // checks ran.
        if (ownedItem == null)
        {
            playerUsingCannon = null;
            return false;
        }
        if (cooldownEnabled && onCooldown)
            {
            if (GameManager.Instance.cheatsOn)
            {
                Debug.Log("The cannon is on cooldown. You can't shoot now.");
            }
            playerUsingCannon = null;
            return false;
        }
        // Torch mode requires the player to hold a Torch item to light the fuse.
        if(enabledTorch)
        {
            PlayerController playerController = player.GetComponent<PlayerController>();
            Item itemInHand = playerController.heldObj;
            if(itemInHand == null || itemInHand.GetItemType() != ItemType.Torch)
            {
                playerUsingCannon = null;
                return false;
            }
        }
        if(isTargetingEnabled)
        {
            if (showHints)
                ShowHint();
            TogglePlayerMovement(false);
            // PlugShot uses the trajectory line with no crosshair and no target tile. Other items
            // get a crosshair spawned one unit ahead of the tip, and the trajectory follows it.
            if (ownedItem.itemName != "PlugShot")
            {
                crosshairStartPosition = cannonTip.transform.position + this.transform.forward;
                crosshairInstance = Instantiate(crosshair, crosshairStartPosition, crosshairBaseRotation);
                trajectoryRenderer.EnableDrawing(crosshairInstance.transform);
            }
            else
            {
                trajectoryRenderer.EnableDrawing();
            }
            ToggleFuzeParticles(true);
        }
        // The returned AudioSource is kept so that ResetCannon and DisableFunctionality can stop
        // the fuse sound.
        fuse = soundManager.PlaySoundAtGameObject("Fuse", this.gameObject, true);
        buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabX);

        isFiring = true;
        // Update takes over from here, and the timer is reset so each shot waits the full
        // defaultTimer.
        currentFiringTimer = defaultTimer;
        return true;
    }

    /// <summary>
    /// Casts from the cannon tip along the cannon's forward direction against TileRowHitbox
    /// colliders (triggers included), then steps back by offset and up by one unit. Example: a hit
    /// at (10, 0, 0) with forward (1, 0, 0) and offset 2 gives (8, 1, 0). On a miss the base point
    /// stays at the world origin.
    /// </summary>
    private Vector3 FindCrosshairPosition(float offset)
    {
        Vector3 positionAtRightHeight = Vector3.zero;


        RaycastHit hit;
        Vector3 rayOriginPosition = cannonTip.position;
        LayerMask tileMask = 1 << LayerMask.NameToLayer("TileRowHitbox");
        if (Physics.Raycast(rayOriginPosition, transform.forward, out hit, raycastLength, tileMask, QueryTriggerInteraction.Collide))
        {
            positionAtRightHeight = hit.point;
        }
        else
        {
            Debug.Log("Cannon failed to detect TileRowHitbox");
        }

        return positionAtRightHeight - offset * this.transform.forward + Vector3.up;
    }

    /// <summary>
    /// Moves the crosshair back and forth between the far point from FindCrosshairPosition and one
    /// unit in front of the tip, at crosshairSpeed units per second. The direction flips once the
    /// crosshair is within 0.1 of the current end point. Both end points are recomputed each frame
    /// from the cannon's current transform.
    /// </summary>
    private void MoveCrosshair()
    {
        if (Vector3.Distance(crosshairInstance.transform.position, crosshairEndPosition) <= 0.1f)
        {
            isCrosshairApproaching = !isCrosshairApproaching;
        }
        if (isCrosshairApproaching)
        {
            crosshairEndPosition = FindCrosshairPosition(crosshairFarOffset);
        }
        else
        {
            crosshairEndPosition = cannonTip.transform.position + this.transform.forward;
        }
        crosshairInstance.transform.position = Vector3.MoveTowards(crosshairInstance.transform.position, crosshairEndPosition, crosshairSpeed * Time.deltaTime);
    }

    private Transform FindTarget()
    {
        RaycastHit hit;
        Transform target = null;
        ShipTile hit_tile;
        LayerMask tileMask = 1 << LayerMask.NameToLayer("ShipTile") | 1 << LayerMask.NameToLayer("Untargetable") | 1 << LayerMask.NameToLayer("Hole");
        // The ray starts 15 units above the crosshair and points straight down, so it finds the
        // tile under the crosshair from above.
        Vector3 rayOriginPosition = crosshairInstance.transform.position + Vector3.up * 15f;

        if (Physics.Raycast(rayOriginPosition, Vector3.down, out hit, raycastLength, tileMask, QueryTriggerInteraction.Collide))
        {
            hit_tile = hit.collider.gameObject.GetComponent<ShipTile>();
            ShipTileManager shipManager = hit_tile.GetComponentInParent<ShipTileManager>();
            // Fallback chain: the Single area is tried first, then Cross. Each shape tries the
            // negated targetRepairable flag before the flag itself, and the chain stops at the
            // first non-empty list.
            List<ShipTile> areaOfEffect = shipManager.GetAreaOfEffect(hit_tile.row, hit_tile.column, !targetRepairable, AreaTypes.Single);
            if(areaOfEffect.Count == 0)
            {
                areaOfEffect = shipManager.GetAreaOfEffect(hit_tile.row, hit_tile.column, targetRepairable, AreaTypes.Single);
            }
            if (areaOfEffect.Count == 0)
            {
                areaOfEffect = shipManager.GetAreaOfEffect(hit_tile.row, hit_tile.column, !targetRepairable, AreaTypes.Cross);
            }
            if (areaOfEffect.Count == 0)
            {
                areaOfEffect = shipManager.GetAreaOfEffect(hit_tile.row, hit_tile.column, targetRepairable, AreaTypes.Cross);
            }
            List<ShipTile> listToCopy = new List<ShipTile>(areaOfEffect);
            // A Turret tile in the chosen area is taken at once, ahead of any other tile.
            for (int i = 0; i < areaOfEffect.Count; i++)
            {
                if (areaOfEffect[i].tileType == Tiles.Turret)
                {
                    target = areaOfEffect[i].transform;
                    return target;
                }
            }
            // Random.Range with int arguments excludes its upper bound, so index falls in
            // 0..Count-1.
            int index = UnityEngine.Random.Range(0, listToCopy.Count);
            target = listToCopy[index].transform;
        }
        else
        {
            Debug.Log("Crosshair failed to find a tile below it");
            // A null result tells Update that the shot lands in the water.
            return null;
        }
        return target;
    }

    /// <summary>
    /// Hands out the loaded item and empties the cannon. It is refused while aiming or firing so
    /// that the shot keeps its item.
    /// </summary>
    public override Item Get()
    {
        if (isFiring)
        {
            return null;
        }
        Item returnItem = ownedItem;
        ownedItem = null;
        return returnItem;
    }

    /// <summary>
    /// Loads only a DeliverableItem into an empty cannon. Hints are reset first, even when the item
    /// is refused.
    /// </summary>
    public override bool Place(Item given)
    {
        ResetHints();
        if (ownedItem == null && given is DeliverableItem)
        {
            ownedItem = given;
            buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabA);
            return true;
        }
        else
            return false;
    }

    // Start is called before the first frame update
    void Start()
    {
        onCooldown = false;
        currentCooldown = 0f;

        // The authored rates must be cached before ToggleFuzeParticles zeroes them; otherwise
        // turning the fuse on later would restore zero.
        fireEmissionOverTime = fire.emission.rateOverTime;
        smokeEmissionOverTime = smoke.emission.rateOverTime;
        ToggleFuzeParticles(false);

        trajectoryRenderer = cannonTip.GetComponent<TrajectoryRenderer>();
        if (trajectoryRenderer == null)
        {
            Debug.Log("CannonScript failed to find TrajectoryRenderer component");
        }

        soundManager = SoundManager.Instance;

        ownedItem = null;
        buttonManager = ButtonScript.instance;
        Transform shipTransform = this.transform.root;
        if (shipTransform.name == "ShipB") shipIndex = 1;
        else shipIndex = 0;
        progressScript = GetComponent<ProgressRadialBar>();
        animator = GetComponent<Animator>();
        plug.SetActive(false);

        // Hints stay off in the tutorial scene; elsewhere they follow the game-wide setting.
        if(GameManager.Instance.currentGS == GameManager.GameState.tutorialscene)
        {
            showHints = false;
        }
        else
        {
            showHints = GameManager.Instance.showHints;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(showHints)
            CheckInterectionForTime();
        // The aiming player loses the cannon if they stop being normal, are taunted, or no longer
        // have this cannon as their closest object.
        if (playerUsingCannon != null)
        {
            if (playerUsingCannon.GetComponent<PlayerController>().IsNormal == false || playerUsingCannon.GetComponent<PlayerController>().isTaunted >= 1)
            {
                ResetCannon();
            }
            else
            {
                if (playerUsingCannon.GetComponentInChildren<PlayerVisionScript>().closestObj != null)
                {
                    if (this.gameObject.Equals(playerUsingCannon.GetComponentInChildren<PlayerVisionScript>().closestObj.gameObject) == false)
                    {
                        ResetCannon();
                    }
                }
                else
                {
                    ResetCannon();
                }
            }
        }
        // Counts the cooldown down and gives the radial bar the seconds left and the fraction
        // left. For example, 1 s left of a 4 s cooldown gives 0.25. This runs only when
        // cooldownEnabled is set.
        if (cooldownEnabled && onCooldown)
        {
            currentCooldown -= Time.deltaTime;
            if (currentCooldown <= 0)
            {
                currentCooldown = 0;
                onCooldown = false;
            }
            progressScript.SetSliderValue(currentCooldown, currentCooldown / cooldownTime);
        }
        if (isFiring)
        {
            ProjectileDeliverySystem projectileDeliverySystem = GetComponent<ProjectileDeliverySystem>();
            if (isTargetingEnabled)
            {
                // For crosshair shots, the crosshair moves until Shoot sets delayStarted, then
                // stays still while the fuse runs down. PlugShot skips both steps and waits for
                // Shoot to set the timer to 0.
                if (ownedItem.itemName != "PlugShot")
                {
                    if (!delayStarted)
                    {
                        MoveCrosshair();
                    }
                    else
                    {
                        currentFiringTimer -= Time.deltaTime;
                    }
                }
                if (currentFiringTimer <= 0)
                {
                    if (ownedItem.itemName == "PlugShot")
                    {
                        projectileDeliverySystem.Deliver((DeliverableItem)ownedItem);
                    }
                    else
                    {
                        // A null target means the crosshair is over water. The item is dropped
                        // four units below the crosshair, and ButtonScript is told about the lost
                        // shot.
                        Transform target = FindTarget();
                        if (target != null)
                        {
                            projectileDeliverySystem.Deliver((DeliverableItem)ownedItem, FindTarget());
                        }
                        else
                        {
                            //Post processing for item shot in the water
                            Item itemDiscarded = ownedItem;

                            //Drops the item below the crosshair
                            projectileDeliverySystem.Deliver((DeliverableItem)ownedItem, (crosshairInstance.transform.position - (Vector3.up*4)));

                            buttonManager.ShootInWater(shipIndex, itemDiscarded);
                        }
                        // The crosshair is destroyed only after its position has been used for
                        // targeting.
                        Destroy(crosshairInstance);
                    }
                    // These reads of ownedItem must come before it is cleared below, because the
                    // cooldown length comes from the item that was fired.
                    GameManager.Instance.IncreaseProjectileCount((DeliverableItem)ownedItem);
                    onCooldown = true;
                    currentCooldown = ((DeliverableItem)ownedItem).cooldown;
                    cooldownTime = currentCooldown;
                    isFiring = false;
                    ownedItem = null;
                    currentFiringTimer = defaultTimer;
                    delayStarted = false;
                    // The cooldown particles are parented to the cannon and last as long as the
                    // cooldown.
                    ParticleSystem cooldownParticles = ParticleSystemManager.GetInstance().MakeParticles(ParticleType.cannonCooldown, cannonTip, cooldownTime);
                    cooldownParticles.transform.SetParent(this.transform);
                    ToggleFuzeParticles(false);
                }
            }
            else
            {
                // Without targeting, the fuse counts down right after DoAction, and the item is
                // delivered with no target argument.
                currentFiringTimer -= Time.deltaTime;
                if (currentFiringTimer <= 0)
                {
                    projectileDeliverySystem.Deliver((DeliverableItem)ownedItem);
                    GameManager.Instance.IncreaseProjectileCount((DeliverableItem)ownedItem);
                    ToggleFuzeParticles(false);
                    onCooldown = true;
                    currentCooldown = ((DeliverableItem)ownedItem).cooldown;
                    cooldownTime = currentCooldown;
                    ParticleSystem cooldownParticles = ParticleSystemManager.GetInstance().MakeParticles(ParticleType.cannonCooldown, cannonTip, cooldownTime);
                    cooldownParticles.transform.SetParent(this.transform);
                    isFiring = false;
                    currentFiringTimer = 0f;
                    ownedItem = null;
                }
            }
        }
    }

    /// <summary>
    /// Highlights in two cases: the player's hands are empty and a loaded cannon is idle, or the
    /// player holds a DeliverableItem and the cannon is empty. Each qualifying call increases
    /// itCanInteract, which CheckInterectionForTime reads to tell whether the player is still
    /// looking at the cannon.
    /// </summary>
    public override void SetHighLight(Item playerHeldItem)
    {
        if(playerHeldItem == null && ownedItem != null && isFiring == false)
        {
            itCanInteract++;
            base.SetHighLight(playerHeldItem);
        }
        if(playerHeldItem != null && playerHeldItem is DeliverableItem && ownedItem == null)
        {
            itCanInteract++;
            base.SetHighLight(playerHeldItem);
        }
    }

    public float GetMaxCooldown()
    {
        return cooldownTime;
    }
    /// <summary>
    /// Plugs the cannon: shows the plug, drops the Interactable tag, aborts any aim and frees the
    /// player. A loaded item starts its cooldown and is discarded. HotPotatoItem is the exception:
    /// it stays loaded, and the cannon stays unplugged and tagged Interactable.
    /// </summary>
    public override void DisableFunctionality()
    {
        //Sound of cork
        cork = soundManager.PlaySoundAtGameObject("Stuck", this.gameObject, false);
        trajectoryRenderer.DisableDrawing();
        transform.tag = "Untagged";
        plug.SetActive(true);
        isFiring = false;
        delayStarted = false;
        if (ownedItem != null)
        {
            if(fuse)
            {
                soundManager.StopSoundAtAudioSource(fuse, 0f);
            }
            currentCooldown = ((DeliverableItem)ownedItem).cooldown;
            cooldownTime = currentCooldown;
            if (ownedItem.itemName == "HotPotatoItem")
            {
                plug.SetActive(false);
                transform.tag = "Interactable";
            }
            else
            {
                ownedItem = null;
            }
            onCooldown = true;
            currentFiringTimer = 0f;
        }
        Destroy(crosshairInstance);
        if (playerUsingCannon != null)
        {
            TogglePlayerMovement(true);
        }
        ToggleFuzeParticles(false);
    }

    /// <summary>
    /// Unplugs the cannon: restores the tag, launches a physics copy of the plug forward with a
    /// spin about its local Z axis, and hides the fixed plug.
    /// </summary>
    public override void EnableFunctionality()
    {
        transform.tag = "Interactable";
        GameObject fly_plug = Instantiate(plug, plug.transform.position, plug.transform.rotation);
        cork = soundManager.PlaySoundAtGameObject("Champagne", this.gameObject, false);
        Rigidbody rb = fly_plug.GetComponent<Rigidbody>();
        // The copy needs a non-kinematic Rigidbody so that the force and torque can move it.
        rb.isKinematic = false;
        rb.AddForce(100 * transform.forward);
        rb.AddRelativeTorque(25 * new Vector3(0, 0, 1));
        plug.SetActive(false);
    }

    void ResetHints()
    {
        time = 0;
        itCanInteract = 0;
        auxTime = 0;
        isShowingHint = false;
        GetComponent<CannonUI>().UnShowButton();
    }

    /// <summary>
    /// Prompts the player to pick up an item while the cannon is empty or cooling down, and to
    /// shoot otherwise.
    /// </summary>
    void ShowHint()
    {
        if (ownedItem == null || onCooldown == true)
            GetComponent<CannonUI>().ShowButton(PointerTypes.PickUpItem);
        else
            GetComponent<CannonUI>().ShowButton(PointerTypes.Shoot);
    }
    /// <summary>
    /// Shows the hint once, after the cannon has stayed highlightable for more than
    /// timeForShowingTheHint seconds. At the end of each 0.2 s window, fewer than 9 qualifying
    /// SetHighLight calls while not firing counts as looking away, so everything resets. Otherwise
    /// the count restarts at 1 for the next window. For example, 12 calls in a window keep the
    /// timer running, and 5 calls reset it.
    /// </summary>
    void CheckInterectionForTime()
    {
        if (time > timeForShowingTheHint && isShowingHint == false)
        {
            ShowHint();
            isShowingHint = true;
        }
        if (itCanInteract > 0)
        {
            time += Time.deltaTime;
            auxTime += Time.deltaTime;
            if (auxTime > 0.2f)
            {
                if (itCanInteract < 9 && isFiring == false)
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

    /// <summary>
    /// Aborts aiming and starts a cooldown without firing, and the item stays loaded. The cooldown
    /// is read from ownedItem, so a DeliverableItem must be loaded when this is called.
    /// </summary>
    public void SetCooldown()
    {
        trajectoryRenderer.DisableDrawing();
        Destroy(crosshairInstance);
        if (playerUsingCannon != null)
        {
            TogglePlayerMovement(true);
        }
        isFiring = false;
        onCooldown = true;
        currentCooldown = ((DeliverableItem)ownedItem).cooldown;
    }

    /// <summary>
    /// Requires playerUsingCannon to be set. Enabling movement also releases the cannon, so a
    /// caller that still needs the player must read it first.
    /// </summary>
    private void TogglePlayerMovement(bool enable)
    {
        playerUsingCannon.GetComponent<PlayerController>().canMove = enable;
        if (enable == true)
        {
            playerUsingCannon = null;
        }
    }

    /// <summary>
    /// The fuse effects are switched on or off through the emission rate alone: the cached rates or
    /// zero.
    /// </summary>
    private void ToggleFuzeParticles(bool enable)
    {
        ParticleSystem.MinMaxCurve fireRate = 0.0f;
        ParticleSystem.MinMaxCurve smokeRate = 0.0f;
        if (enable == true)
        {
            fireRate = fireEmissionOverTime;
            smokeRate = smokeEmissionOverTime;
        }
        ParticleSystemManager.GetInstance().SetEmissionRate(fire, fireRate);
        ParticleSystemManager.GetInstance().SetEmissionRate(smoke, smokeRate);
    }

    /// <summary>
    /// Releases the player and hides the trajectory. It then either starts the fuse delay
    /// (crosshair shots with delayEnabled on) or zeroes the timer so that Update fires on its next
    /// frame.
    /// </summary>
    private void Shoot()
    {
        ResetHints();
        buttonManager.Check(shipIndex, this.gameObject, buttonManager.PrefabX);
        trajectoryRenderer.DisableDrawing();
        TogglePlayerMovement(true);
        if (delayEnabled && ownedItem.itemName != "PlugShot")
        {
            delayStarted = true;
        }
        else
        {
            currentFiringTimer = 0;
        }
        animator.SetBool("isShooting", true);
    }

    /// <summary>
    /// Aborts an aim in progress but keeps the item loaded, and resets the timer to defaultTimer so
    /// the next DoAction starts fresh. A player who is no longer normal is released without
    /// restoring canMove.
    /// </summary>
    private void ResetCannon()
    {
        if (playerUsingCannon.GetComponent<PlayerController>().IsNormal == true)
        {
            TogglePlayerMovement(true);
        }
        else
        {
            playerUsingCannon = null;
        }
        ToggleFuzeParticles(false);
        trajectoryRenderer.DisableDrawing();
        Destroy(crosshairInstance);
        if (fuse)
        { 
            soundManager.StopSoundAtAudioSource(fuse, 0f);
        }
        isFiring = false;
        currentFiringTimer = defaultTimer;
    }
}
