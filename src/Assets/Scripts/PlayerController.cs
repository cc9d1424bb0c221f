/*
 * Drives one player character in a Unity scene. Each frame Update reads input for playerNumber,
 * hands control to an inactive teammate when asked, and keeps a display copy of the held item on a
 * placeholder transform. It also sends pick-up and interact presses to the Interactable that
 * PlayerVisionScript reports as closest. FixedUpdate turns the stored movement axes into Rigidbody
 * velocity with a ramped acceleration, a horizontal speed cap, braking, extra downward pull and an
 * optional dash coroutine. Health changes through DamageSelf and HealSelf, each recoloring
 * playerRenderer, while Die and Respawn toggle renderers, colliders and movement flags as a pair.
 * Start must run first because it fetches the components and creates the status list the rest
 * uses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Guarantees a PlayerParticles component, which Start fetches and both Update and FixedUpdate call
/// every frame.
/// </summary>
[RequireComponent(typeof(PlayerParticles))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// One-based: the code indexes playerSide and InGameManager.players with playerNumber - 1, and
    /// every InputManager query uses it, so Change swapping this value moves input to another
    /// character.
    /// </summary>
    public int playerNumber = 1;
    public int playerTeam = 0;
    /// <summary>
    /// When true, Update only plays movement effects and FixedUpdate keeps just the vertical
    /// velocity; Change sets it on the character giving up control.
    /// </summary>
    public bool isInactive = false;
    public Color realColor;
    /// <summary>
    /// Used directly as an index into GameManager.controllers and InGameManager.players in Change,
    /// with no offset.
    /// </summary>
    public int controllerNumber;
    public bool isAbleToInteract;
    /// <summary>
    /// Set on both characters by Change and cleared on ChangeCharacterDone input, so one held press
    /// performs a single swap instead of swapping back every frame.
    /// </summary>
    public bool changed = false;

    public Color HealthyColor;
    public Color LowHpColor;

    [SerializeField]
    private MeshRenderer playerRenderer;
    /// <summary>
    /// Set by DropObject after it has already destroyed shownObject, so the cleanup in Update only
    /// resets flags and the animation instead of destroying it a second time.
    /// </summary>
    private bool dropRealItem;
    public bool movInverted = false;
    /// <summary>
    /// Read only when movInverted is true, to scale each axis and add random jitter to movement.
    /// </summary>
    public MovementModifier movVariation;
    /// <summary>
    /// Any value above zero makes Update call TauntedInteractions instead of Interactions.
    /// </summary>
    public int isTaunted = 0;

    [Header("Player Health")]
    public float maxHitPoints = 200f;

    /// <summary>
    /// Kept at or below maxHitPoints by HealSelf; at or below zero DamageSelf starts the respawn
    /// path.
    /// </summary>
    public float hitPoints = 200f;
    /// <summary>
    /// Applied per second: Update multiplies it by Time.deltaTime, so the default 0.5 at 60 fps
    /// heals about 0.0083 per frame.
    /// </summary>
    public float selfHealAmount = 0.5f;

    [Header("Movement parameters")]
    public float defaultSpeed = 7f;

    /// <summary>
    /// Horizontal speed cap applied in FixedUpdate; Start resets it to defaultSpeed.
    /// </summary>
    public float speed = 7f;
    /// <summary>
    /// Upper limit for realAcc, the amount added to velocity on each physics step while input is
    /// held.
    /// </summary>
    public float movAccel = 7f;
    /// <summary>
    /// Subtracted from horizontal velocity on each physics step without input until speed falls to
    /// minSpeed or below.
    /// </summary>
    public float movDecel = 0.2f;
    public float minSpeed = 0.25f;
    /// <summary>
    /// Growth of realAcc per physics step: with 0.025 and a cap of 7, full acceleration takes 280
    /// steps of held input.
    /// </summary>
    public float movJerk = 0.025f;
    public float defaultRotationSpeed = 15f;
    public float rotationSpeed = 15f;
    public float height = 1.8f;

    [Header("Crafting parameters")]
    public float itemPosition = 15f;

    public float defaultCraftingSpeed = 1f;
    public float craftingSpeed = 1f;

    public float buffTime = 5f;
    /// <summary>
    /// Subtracted from vertical velocity at the end of every normal FixedUpdate step, on top of
    /// whatever the Rigidbody itself does.
    /// </summary>
    public float artificialGravity = .5f;

    [Header("Private stuff")]
    public Item heldObj;

    private PlayerVisionScript playerVision;
    /// <summary>
    /// Written in Update and read in FixedUpdate, so physics always uses the latest values Update
    /// stored.
    /// </summary>
    private float movx, movz;
    private Vector3 movDirection;
    private Vector3 rotDirection;
    private Rigidbody playerRB;
    /// <summary>
    /// Current per-step acceleration, ramped by movJerk while moving and reset to zero when input
    /// stops.
    /// </summary>
    private float realAcc = 0f;
    private SoundManager soundManager;
    private AudioSource audioSource;
    private AudioSource fart;
    public bool IsNormal { get; set; }
    public bool ControlledByAI { get; set; }
    private Animator animator;
    private Vector3 initialScaleForModel;
    /// <summary>
    /// Cannon cooldown: each interact press resets timeForSpammingX to this value, and a cannon
    /// action fires only once the countdown has gone below zero.
    /// </summary>
    public float delayForSpammingX = .15f;
    /// <summary>
    /// Counts down in Update only on frames that reach the end of it, so early returns pause the
    /// countdown.
    /// </summary>
    private float timeForSpammingX = 0f;

    [HideInInspector]
    public bool canMove;

    [SerializeField]
    private Transform placeholder;

    [Header("Player Ghost")]
    public GameObject playerGhost;
    /// <summary>
    /// True once Update has built shownObject for the current heldObj; it keeps the copy from being
    /// rebuilt every frame.
    /// </summary>
    private bool isShowing;
    private GameObject shownObject;
    private PlayerParticles particlePlayer;
    private ButtonScript buttonManager;
    /// <summary>
    /// Created in Start; Update stops early while Charmed is present, Die adds Dead and Respawn
    /// clears the list.
    /// </summary>
    private List<PlayerStatus> statusEffects;

    [Header("Dash parameters.")]
    [SerializeField]
    private bool dashEnabled = false;

    /// <summary>
    /// Set in Update on a dash press; FixedUpdate starts the dash once and the coroutine clears it
    /// when the dash ends.
    /// </summary>
    private bool inDash = false;
    /// <summary>
    /// Set by Dash and cleared by the coroutine; while true, FixedUpdate skips normal movement so
    /// the dash velocity is not overwritten.
    /// </summary>
    private bool startedDash = false;

    [SerializeField]
    private float dashDuration = 0.05f;

    [SerializeField]
    private float dashVelocity = 30f;

    /// <summary>
    /// Negative, so transform.up times this value pushes the character down both during and after
    /// the dash.
    /// </summary>
    [SerializeField]
    private float dashGravity = -7.5f;

    /// <summary>
    /// Previous local position, used to measure the distance moved each frame for the Runner stat.
    /// </summary>
    private Vector3 lastPosition;
    /// <summary>
    /// AI movement components, disabled in Start and Die; ControlledByAI makes FixedUpdate skip all
    /// movement.
    /// </summary>
    private AIMovementBehavior[] behaviours;

    public void SetId(int newID)
    {
        playerNumber = newID;
    }

    public List<PlayerStatus> StatusEffects { get => statusEffects; }

    // Use this for initialization
    private void Start()
    {
        lastPosition = transform.localPosition;
        // Every player that starts sets the shared boost flag on, which the dash input check in
        // Update requires.
        InGameManager.Instance.canBoost = true;
        playerVision = GetComponentInChildren<PlayerVisionScript>();
        playerRB = GetComponent<Rigidbody>();
        particlePlayer = GetComponent<PlayerParticles>();
        isShowing = false;
        shownObject = null;
        IsNormal = true;
        speed = defaultSpeed;
        rotationSpeed = defaultRotationSpeed;
        craftingSpeed = defaultCraftingSpeed;
        buttonManager = ButtonScript.instance;
        isAbleToInteract = true;
        canMove = true;
        statusEffects = new List<PlayerStatus>();
        inDash = false;
        startedDash = false;
        soundManager = SoundManager.Instance;
        animator = GetComponent<Animator>();
        // Start needs a child named "pirate"; Transform.Find returns null otherwise and reading
        // localScale then throws.
        initialScaleForModel = transform.Find("pirate").localScale;
        timeForSpammingX = delayForSpammingX;
        // Every AI behaviour starts disabled so the character begins under player input.
        behaviours = GetComponents<AIMovementBehavior>();
        foreach (var b in behaviours)
        {
            b.enabled = false;
        }
        ControlledByAI = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // Inactive characters read no input and do nothing but update particle effects.
        if (isInactive)
        {
            particlePlayer.PlayMovementEffects();
            return;
        }

        // The changed flag limits a held change input to one swap until ChangeCharacterDone resets
        // it.
        if (InputManager.ChangeCharacter(playerNumber))
        {
            if (!changed)
            {
                FindTheOtherPlayerAndChange();
            }
        }

        // Checked again because the swap above can make this character inactive, so it does not
        // also act on the same frame's input.
        if (isInactive)
        {
            return;
        }

        // Releasing the change input clears the flag here and on every inactive teammate, allowing
        // the next swap.
        if (InputManager.ChangeCharacterDone(playerNumber))
        {
            changed = false;
            for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
            {
                if (InGameManager.Instance.players[i].GetComponent<PlayerController>().playerTeam == playerTeam &&
                    InGameManager.Instance.players[i].GetComponent<PlayerController>().isInactive)
                {
                    InGameManager.Instance.players[i].GetComponent<PlayerController>().changed = false;
                }
            }
        }

        // Charmed skips everything below, including input reading, so movx and movz keep their
        // last values and FixedUpdate keeps using them.
        if (StatusEffects.Contains(PlayerStatus.Charmed))
        {
            return;
        }

        // Distance since the previous frame feeds the Runner stat: moving 7 units per second at 60
        // fps adds about 0.117 per frame.
        float distance = Vector3.Distance(lastPosition, transform.localPosition);
        GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Runner, playerNumber, distance);
        lastPosition = transform.localPosition;

        // The display copy is built once per held item, on the first frame heldObj is set.
        if (heldObj != null)
        {
            if (!isShowing)
            {
                animator.SetBool("pickUp", true);

                shownObject = Instantiate(heldObj.realLook, placeholder.transform.position, placeholder.rotation);
                shownObject.transform.SetParent(placeholder);
                // The prefab's own position and rotation become local offsets relative to the
                // placeholder, so the copy sits in the hand the way the prefab is authored.
                shownObject.transform.localPosition = heldObj.realLook.transform.position;
                shownObject.transform.localRotation = heldObj.realLook.transform.rotation;
                shownObject.GetComponent<Rigidbody>().isKinematic = true;
                // The Rigidbody is removed so the copy follows the placeholder instead of being
                // simulated.
                Destroy(shownObject.GetComponent<Rigidbody>());

                // A carried character: every other slot of the four that is on this player's side
                // is pointed at the copy through SetPlayer, and the copy's controller is disabled
                // so it reads no input.
                if (shownObject.tag == "Player")
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (GameManager.Instance.playerSide[i] == GameManager.Instance.playerSide[playerNumber - 1] && i != playerNumber - 1)
                        {
                            InGameManager.Instance.SetPlayer(shownObject, i);
                        }
                    }

                    shownObject.GetComponent<PlayerController>().enabled = false;
                }

                // Retagging removes the copy from the "Player" and "Interactable" tag checks that
                // this code's interaction logic relies on.
                shownObject.tag = "Untagged";
                shownObject.layer = 17;
                isShowing = true;
            }
        }
        else
        {
            // heldObj was cleared elsewhere, for example by Place or ConsumeItem, so the display
            // copy is removed unless DropObject already did it.
            if (isShowing)
            {
                if (!dropRealItem)
                {
                    Destroy(shownObject);
                    shownObject = null;
                }
                isShowing = false;
                dropRealItem = false;

                animator.SetBool("pickUp", false);
            }
        }

        // The dash press only sets inDash; FixedUpdate starts the dash, and returning here skips
        // input reading and interaction for this frame.
        if (InputManager.Back(playerNumber) && InGameManager.Instance.canBoost && dashEnabled)
        {
            inDash = true;
            return;
        }

        movx = InputManager.HorizontalMovement(playerNumber);
        movz = InputManager.VerticalMovement(playerNumber);
        movDirection = new Vector3(movx, 0f, movz);

        // The axes are stored before this check, so a character that cannot interact still moves.
        if (!isAbleToInteract)
        {
            return;
        }

        if (isTaunted > 0)
        {
            TauntedInteractions();
        }
        else
        {
            Interactions();
        }

        // Passive regeneration runs only while below maximum and only on frames that reach this
        // point.
        if (hitPoints < maxHitPoints)
        {
            HealSelf(selfHealAmount * Time.deltaTime);
        }

        timeForSpammingX -= Time.deltaTime;
    }

    /// <summary>
    /// Clears the held item and its display copy at once without spawning anything in the world,
    /// using the same cleanup Update runs when heldObj disappears.
    /// </summary>
    public void DestroyShownObject()
    {
        heldObj = null;
        if (isShowing)
        {
            if (!dropRealItem)
            {
                Destroy(shownObject);
                shownObject = null;
            }

            isShowing = false;
            dropRealItem = false;

            animator.SetBool("pickUp", false);
        }
    }

    /// <summary>
    /// Scans the first numberOfPlayers slots and hands control to the first inactive teammate
    /// found; with none, nothing happens.
    /// </summary>
    public void FindTheOtherPlayerAndChange()
    {
        for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
        {
            if (InGameManager.Instance.players[i].GetComponent<PlayerController>().playerTeam == playerTeam &&
                InGameManager.Instance.players[i].GetComponent<PlayerController>().isInactive)
            {
                Change(InGameManager.Instance.players[i]);
                break;
            }
        }
    }

    public void Change(GameObject changePlayer)
    {
        // Die disables every MeshRenderer, so checking the first one stops a dead character from
        // giving or taking control.
        if (!GetComponentsInChildren<MeshRenderer>()[0].enabled)
        {
            return;
        }
        if (!changePlayer.GetComponentsInChildren<MeshRenderer>()[0].enabled)
        {
            return;
        }

        // Both characters are marked changed so the still-held input does not immediately swap
        // back.
        changePlayer.GetComponent<PlayerController>().changed = true;
        changed = true;
        Color color;
        int otherPlayerNumber; // otherPlayerID
        GameObject temp;

        int otherPlayerControllerNumber = changePlayer.GetComponent<PlayerController>().controllerNumber; // otherPlayerControllerID

        otherPlayerNumber = changePlayer.GetComponent<PlayerController>().playerNumber;
        // Swaps player numbers: if this character is 1 and the other is 3, this one becomes 3 and
        // the other becomes 1, so input for player 1 now drives the other character.
        changePlayer.GetComponent<PlayerController>().playerNumber = playerNumber;

        playerNumber = otherPlayerNumber;

        GameManager.Instance.controllers[otherPlayerControllerNumber].SetID(playerNumber); //GameManager controllers array set other playerNumber to new controllerNumber
        GameManager.Instance.controllers[controllerNumber].SetID(otherPlayerNumber); //GameManager controllers array set new playerNumber to old controllerNumber

        //isInactive
        changePlayer.GetComponent<PlayerController>().isInactive = false;
        isInactive = true;

        // The renderers are looked up through the players array by controllerNumber before the
        // slots are swapped below, and their first-material colors are exchanged.
        MeshRenderer thisRenderer = InGameManager.Instance.players[controllerNumber].transform.Find("pirate").GetComponent<MeshRenderer>();
        MeshRenderer otherRenderer = InGameManager.Instance.players[otherPlayerControllerNumber].transform.Find("pirate").GetComponent<MeshRenderer>();

        color = thisRenderer.materials[0].color;
        thisRenderer.materials[0].color = otherRenderer.materials[0].color;
        otherRenderer.materials[0].color = color;

        // Swaps the two players slots at the controller indices.
        temp = InGameManager.Instance.players[otherPlayerControllerNumber];

        InGameManager.Instance.players[otherPlayerControllerNumber] = InGameManager.Instance.players[controllerNumber];
        InGameManager.Instance.players[controllerNumber] = temp;
    }

    /// <summary>
    /// Called once per dash from FixedUpdate; startedDash blocks a second call until the coroutine
    /// finishes.
    /// </summary>
    private void Dash()
    {
        startedDash = true;
        ParticleSystemManager.GetInstance().MakeParticles(ParticleType.boostParticles, transform, Vector3.up, 1f);
        StartCoroutine(DashingThroughTheSnow());
    }

    /// <summary>
    /// With the defaults the character moves forward at 30 while pushed down at 7.5 for 0.05
    /// seconds, about 1.5 units. Afterwards only the downward part is kept, and clearing both flags
    /// lets FixedUpdate resume normal movement.
    /// </summary>
    private IEnumerator DashingThroughTheSnow()
    {
        playerRB.velocity = transform.forward * dashVelocity + transform.up * dashGravity;

        yield return new WaitForSeconds(dashDuration);

        playerRB.velocity = transform.up * dashGravity;
        inDash = false;
        startedDash = false;
    }

    private void FixedUpdate()
    {
        // AI-driven characters get no velocity from this method; their AIMovementBehavior
        // components move them instead.
        if (ControlledByAI)
        {
            return;
        }
        if (isInactive)
        {
            // Keeps only the vertical velocity so an inactive character stops sliding but can
            // still fall.
            playerRB.velocity = Vector3.up * playerRB.velocity.y;
            particlePlayer.PlayMovementEffects();
            return;
        }
        if (!canMove)
        {
            playerRB.velocity = Vector3.up * playerRB.velocity.y;
            particlePlayer.PlayMovementEffects();
            return;
        }

        // The dash starts here rather than in Update so its velocity change happens in a physics
        // step.
        if (inDash && !startedDash)
        {
            Dash();

            if (soundManager)
            {
                fart = soundManager.PlaySoundAtGameObject("Fart", gameObject, false);
            }
        }

        // While the dash runs, the speed cap, braking, artificialGravity and the timeScale
        // multiply are all skipped.
        if (startedDash)
        {
            return;
        }

        if (movx != 0 || movz != 0)
        {
            IdleEventSpawner.Instance.ResetTimer();

            // Ramp: the first step adds 0.025, the next 0.05, and so on until the value passes
            // movAccel and is clamped to it.
            if (realAcc < movAccel)
            {
                realAcc += movJerk;
            }
            else
            {
                realAcc = movAccel;
            }

            if (!movInverted)
            {
                rotDirection = movDirection;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rotDirection), rotationSpeed * Time.deltaTime);
                // The direction is normalized, so diagonal input accelerates as fast as straight
                // input.
                playerRB.velocity += new Vector3((movDirection.normalized.x), 0, (movDirection.normalized.z)) * realAcc;
            }
            else
            {
                // Each axis is scaled by its modifier, so -1 flips that axis. Random jitter in
                // plus or minus randomForceAdded is added to each normalized component before
                // scaling.
                rotDirection = Vector3.Scale(movDirection, new Vector3(movVariation.xAxisModifier, 0, movVariation.zAxisModifier));
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rotDirection), rotationSpeed * Time.deltaTime);
                playerRB.velocity += new Vector3((Random.Range(-movVariation.randomForceAdded, movVariation.randomForceAdded) + movDirection.normalized.x) * movVariation.xAxisModifier, 0, (Random.Range(-movVariation.randomForceAdded, movVariation.randomForceAdded) + movDirection.normalized.z) * movVariation.zAxisModifier) * realAcc;
            }

            // When horizontal speed exceeds the cap, x and z are rebuilt from the normalized full
            // velocity times speed, keeping y; for example (10, 0, 0) with speed 7 becomes (7, 0,
            // 0).
            if (Vector3.ProjectOnPlane(playerRB.velocity, Vector3.up).magnitude > speed)
            {
                playerRB.velocity = new Vector3(playerRB.velocity.normalized.x * speed, playerRB.velocity.y, playerRB.velocity.normalized.z * speed);
            }
        }
        else
        {
            // With no input, realAcc drops to zero so the next move ramps up again. Braking by 0.2
            // per step takes a speed of 7 about 33 steps to fall below minSpeed, after which
            // horizontal motion is zeroed.
            realAcc = 0;
            if (Vector3.ProjectOnPlane(playerRB.velocity, Vector3.up).magnitude > minSpeed)
            {
                playerRB.velocity -= new Vector3(playerRB.velocity.normalized.x * movDecel, 0, playerRB.velocity.normalized.z * movDecel);
            }
            else
            {
                playerRB.velocity = new Vector3(0, playerRB.velocity.y, 0);
            }
        }

        playerRB.velocity -= new Vector3(0, artificialGravity, 0);

        // Scales the velocity again on every step, so at timeScale 0.5 it is halved each physics
        // step, while at 1 it is unchanged.
        playerRB.velocity *= Time.timeScale;
        particlePlayer.PlayMovementEffects();
    }

    private void OnCollisionEnter(Collision collision)
    {
    }

    /// <summary>
    /// Restricted set of actions while taunted: an empty-handed interact can only run DoAction on a
    /// ShipTileBroken, and the pick-up button can only drop.
    /// </summary>
    private void TauntedInteractions()
    {
        if (playerVision.isColliding && playerVision.closestObj != null && InputManager.Interact(playerNumber))
        {
            IdleEventSpawner.Instance.ResetTimer();

            if (heldObj == null && playerVision.closestObj.tag == "Interactable")
            {
                ShipTileBroken shipTileBroken = playerVision.closestObj.GetComponent<ShipTileBroken>();
                if (shipTileBroken != null)
                {
                    shipTileBroken.DoAction(gameObject);
                }
            }
        }

        if (heldObj != null && InputManager.PickUp(playerNumber))
        {
            IdleEventSpawner.Instance.ResetTimer();
            DropObject();
        }
    }

    /// <summary>
    /// Runs the pick-up branch before the interact branch, so a single frame can handle both
    /// buttons.
    /// </summary>
    private void Interactions()
    {
        if (!isAbleToInteract)
        {
            return;
        }

        if (playerVision.isColliding && playerVision.closestObj != null)
        {
            if (InputManager.PickUp(playerNumber))
            {
                IdleEventSpawner.Instance.ResetTimer();

                // ButtonScript must approve the target for the pick-up prompt before anything
                // happens.
                if (buttonManager.Approve(playerVision.closestObj.gameObject, buttonManager.PrefabA))
                {
                    if (heldObj == null && playerVision.closestObj.tag == "Interactable")
                    {
                        Interactable interactable = playerVision.closestObj.GetComponent<Interactable>();

                        // Get may return null; the sound and the LaziestPirate stat only count
                        // when an item was actually taken.
                        heldObj = interactable.Get();

                        if (heldObj != null)
                        {
                            soundManager.PlaySoundAtGameObject("PickDrop", gameObject, false);
                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                        }
                    }
                    else if (playerVision.closestObj.tag == "Interactable" && playerVision.closestObj.gameObject.layer != LayerMask.NameToLayer("ItemOnFloor"))
                    {
                        Interactable interactable = playerVision.closestObj.GetComponent<Interactable>();
                        // Place reports whether the target accepted the item; heldObj is cleared
                        // only on success.
                        bool isPlaced = interactable.Place(heldObj);

                        if (isPlaced)
                        {
                            soundManager.PlaySoundAtGameObject("PickDrop", gameObject, false);

                            heldObj = null;

                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);

                            // Placing into a forge also adds half a point to the Blacksmith stat.
                            if (interactable.GetComponent<ForgeScript>() != null)
                            {
                                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Blacksmith, playerNumber, .5f);
                            }
                        }
                        else if (interactable.GetComponent<ShipTileBroken>() != null)
                        {
                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                            DropObject();
                        }
                    }
                    else if (playerVision.closestObj.tag == "Interactable" && playerVision.closestObj.gameObject.layer == LayerMask.NameToLayer("ItemOnFloor"))
                    {
                        Interactable interactable = playerVision.closestObj.GetComponent<Interactable>();
                        // Placing onto an item lying on the floor; if it is refused, the held item
                        // is dropped instead.
                        bool isPlaced = interactable.Place(heldObj);

                        if (isPlaced)
                        {
                            soundManager.PlaySoundAtGameObject("PickDrop", gameObject, false);

                            heldObj = null;

                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);

                            if (interactable.GetComponent<ForgeScript>() != null)
                            {
                                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.Blacksmith, playerNumber, .5f);
                            }
                        }
                        else
                        {
                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                            DropObject();
                        }
                    }
                    else if (heldObj != null)
                    {
                        // The target is not an Interactable, so the press drops the held item.
                        GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                        DropObject();
                    }
                }
            }
            if (InputManager.Interact(playerNumber))
            {
                IdleEventSpawner.Instance.ResetTimer();

                // Eating takes priority when holding a Consumable. ConsumeItem can keep the item,
                // for example an armor kit off a valid tile, so Eat is reported only once heldObj
                // is actually cleared.
                if (heldObj != null && heldObj is Consumable && buttonManager.AbleToEat())
                {
                    GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                    ConsumeItem();
                    if (heldObj == null) { buttonManager.Eat(GameManager.Instance.playerSide[playerNumber - 1] - 1, playerNumber - 1); }
                }
                else
                {
                    // ButtonScript must approve the target for the interact prompt.
                    if (buttonManager.Approve(playerVision.closestObj.gameObject, buttonManager.PrefabX))
                    {
                        if (playerVision.closestObj.tag == "Interactable" || playerVision.closestObj.tag == "Player")
                        {
                            CannonScript cannonScript = playerVision.closestObj.GetComponent<CannonScript>();
                            GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                            if (heldObj == null)
                            {
                                Interactable interactable = playerVision.closestObj.GetComponent<Interactable>();
                                if (cannonScript != null)
                                {
                                    // Cannon actions fire only if the previous press was longer
                                    // than delayForSpammingX ago; every press restarts the wait.
                                    if (timeForSpammingX < 0) { interactable.DoAction(gameObject); }
                                    timeForSpammingX = delayForSpammingX;
                                    return;
                                }
                                interactable.DoAction(gameObject);
                            }
                            else
                            {
                                // A held torch is the only item that still lets the player act on
                                // a cannon.
                                if (heldObj.GetItemType() == ItemType.Torch && cannonScript != null)
                                {
                                    Interactable interactable = playerVision.closestObj.GetComponent<Interactable>();
                                    interactable.DoAction(gameObject);
                                }
                            }
                        }
                    }
                }
                timeForSpammingX = delayForSpammingX;
            }
        }
        else
        {
            // With nothing in view, the pick-up button drops the held item, unless it is the
            // HotPotatoItem, which cannot be dropped this way.
            if (heldObj != null && heldObj.itemName != "HotPotatoItem" && InputManager.PickUp(playerNumber) && buttonManager.AbleToDrop())
            {
                IdleEventSpawner.Instance.ResetTimer();
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                DropObject();
            }

            if (heldObj != null && heldObj is Consumable && InputManager.Interact(playerNumber) && buttonManager.AbleToEat())
            {
                GameManager.Instance.IncreaseProgressToStat(PlayerTitle.LaziestPirate, playerNumber, 1);
                ConsumeItem();
                if (heldObj == null) { buttonManager.Eat(GameManager.Instance.playerSide[playerNumber - 1] - 1, playerNumber - 1); }
            }
        }
    }

    /// <summary>
    /// Casts 10 units straight down from half a unit above the character's position, hitting only
    /// the ShipTile layer; it returns null on a miss or when the hit object has no ShipTile.
    /// </summary>
    public ShipTile GetCurrentTile()
    {
        // Bitmask with only the ShipTile layer bit set, so other colliders under the character are
        // ignored.
        int layerMask = 1 << LayerMask.NameToLayer("ShipTile");

        RaycastHit hit;
        Vector3 startRay = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);

        Physics.Raycast(startRay, Vector3.down, out hit, 10f, layerMask);

        if (hit.collider == null)
        {
            Debug.Log("Raycast miss: Player is not standing on a ship tile!");
            return null;
        }

        ShipTile newTile = hit.collider.gameObject.GetComponent<ShipTile>();

        if (newTile == null)
        {
            Debug.Log("Tile: Missing ShipTile component!");
            return null;
        }

        return newTile;
    }

    /// <summary>
    /// Sets the held item directly; the next Update builds its display copy.
    /// </summary>
    public void Give(Item item)
    {
        heldObj = item;
    }

    /// <summary>
    /// Armor kits apply to the tile underfoot, which must be targetable and allow turrets or the
    /// item is kept; every other consumable applies to this character.
    /// </summary>
    private void ConsumeItem()
    {
        Consumable consumable = heldObj as Consumable;
        if (consumable != null)
        {
            GameObject target;

            if (heldObj.name.Equals("ArmorKit") || heldObj.name.Equals("TutorialArmorKit"))
            {
                ShipTile tile = GetCurrentTile();
                if (tile == null || tile.isTargetable == false || tile.canHaveTurrets == false)
                {
                    Debug.Log("It ain't working here, bitch");
                    return;
                }
                target = tile.gameObject;
            }
            else
            {
                target = gameObject;
            }

            // The factory picks the handler for the consumable's effect and target; heldObj is
            // cleared only after the effect is applied.
            EffectHandler handler = EffectHandlerFactory.Instance.GetHandler(consumable.effect, target);
            handler.ApplyEffect();
            heldObj = null;
        }
    }

    /// <summary>
    /// Expects the display copy to exist, meaning Update has run since heldObj was set, because the
    /// spawned object copies shownObject's rotation.
    /// </summary>
    public void DropObject()
    {
        if (heldObj == null)
        {
            return;
        }

        soundManager.PlaySoundAtGameObject("PickDrop", gameObject, false);

        dropRealItem = true;

        GameObject droppedMesh = Instantiate(heldObj.realLook, placeholder.position, shownObject.transform.rotation);

        // Dropping a carried character: the new instance takes the copy's player number, fills
        // that player's slot, is parented to the ship of this player's side, is thrown forward at
        // 20 and up at 10, and gets its controller re-enabled.
        if (heldObj.itemName == "PlayerItem")
        {
            droppedMesh.GetComponent<PlayerController>().playerNumber = shownObject.GetComponent<PlayerController>().playerNumber;

            InGameManager.Instance.players[droppedMesh.GetComponent<PlayerController>().playerNumber - 1] =
                droppedMesh;

            InGameManager.Instance.SetPlayer(droppedMesh, droppedMesh.GetComponent<PlayerController>().playerNumber - 1);

            droppedMesh.transform.SetParent(InGameManager.Instance.GetShip(GameManager.Instance.playerSide[GetComponent<PlayerController>().playerNumber - 1] - 1).transform);
            droppedMesh.GetComponent<Rigidbody>().velocity = transform.forward * 20 + transform.up * 10;

            droppedMesh.GetComponent<PlayerController>().enabled = true;
        }

        // The copy is destroyed here; dropRealItem tells Update not to destroy it again.
        Destroy(shownObject);

        shownObject = null;
        heldObj = null;
        animator.SetBool("pickUp", false);
    }

    /// <summary>
    /// Reverses Die: the status list is emptied, health is restored and the health color is set
    /// with a lerp factor of 1, which is HealthyColor.
    /// </summary>
    public void Respawn(Transform t)
    {
        StatusEffects.Clear();

        gameObject.transform.position = t.position;
        playerRB.velocity = Vector3.zero;
        hitPoints = maxHitPoints;
        playerRenderer.materials[1].color = Color.Lerp(LowHpColor, HealthyColor, hitPoints / maxHitPoints);

        MeshRenderer[] renderers = transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = true;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (var c in colliders)
        {
            c.enabled = true;
        }

        playerRB.isKinematic = false;
        canMove = true;
        isAbleToInteract = true;
    }

    /// <summary>
    /// Clears buffs and drops the held item before hiding the character, then freezes physics,
    /// spawns the ghost, disables AI and adds Dead; hitPoints is left unchanged until Respawn.
    /// </summary>
    public void Die()
    {
        BuffManager.Instance.ClearEffectsOnTarget(gameObject);
        DropObject();

        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = false;
        }

        Collider[] colliders = GetComponentsInChildren<Collider>();
        foreach (var c in colliders)
        {
            c.enabled = false;
        }

        playerRB.isKinematic = true;
        canMove = false;
        isAbleToInteract = false;
        Instantiate(playerGhost, transform.position, transform.rotation);

        if (soundManager)
        {
            soundManager.PlaySoundAtGameObject("ByePirate", gameObject, false);
        }

        behaviours = GetComponents<AIMovementBehavior>();
        foreach (var b in behaviours)
        {
            b.enabled = false;
        }
        ControlledByAI = false;

        Animator anim = GetComponent<Animator>();

        if (anim != null)
        {
            anim.SetBool("overboard", false);
        }

        StatusEffects.Add(PlayerStatus.Dead);
    }

    /// <summary>
    /// True when any status in the list is currently applied; an empty list gives false.
    /// </summary>
    public bool CheckForStatus(List<PlayerStatus> states)
    {
        return states.Intersect(statusEffects).Any();
    }

    public void DamageSelf(float damage)
    {
        hitPoints -= damage;
        if (hitPoints <= 0)
        {
            // On death, control first passes to an inactive teammate, then the spawner handles
            // this character's respawn after the 10-second value passed to it.
            FindTheOtherPlayerAndChange();
            SpawnCharacters.Instance.SpawnPlayer(playerNumber - 1, true, 10f);
            return;
        }

        // The health color is a lerp from LowHpColor to HealthyColor: 100 of 200 points gives the
        // halfway color.
        playerRenderer.materials[1].color = Color.Lerp(LowHpColor, HealthyColor, hitPoints / maxHitPoints);
    }

    /// <summary>
    /// Clamped at maxHitPoints, and the second material is recolored on each call.
    /// </summary>
    public void HealSelf(float healAmount)
    {
        hitPoints += healAmount;
        if (hitPoints > maxHitPoints)
        {
            hitPoints = maxHitPoints;
        }

        playerRenderer.materials[1].color = Color.Lerp(LowHpColor, HealthyColor, hitPoints / maxHitPoints);
    }

    public void TurnCraftingAnimation(bool value, float speed)
    {
        animator.SetBool("crafting", value);
        animator.SetFloat("speed", speed);
    }

    public void DoRepairAnimation()
    {
        StartCoroutine(RepairAnimation());
    }

    public void DoExtinguishAnimation()
    {
        StartCoroutine(ExtinguishAnimation());
    }

    /// <summary>
    /// The wait length is read from layer 0's current state right after setting the bool, before
    /// the animator has evaluated the new parameter, so it is the length of whatever state was
    /// playing at that moment.
    /// </summary>
    private IEnumerator RepairAnimation()
    {
        animator.SetBool("repair", true);
        float animationTime = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationTime);
        animator.SetBool("repair", false);
    }

    private IEnumerator ExtinguishAnimation()
    {
        animator.SetBool("extinguish", true);
        float animationTime = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationTime);
        animator.SetBool("extinguish", false);
    }

    /// <summary>
    /// Damage of maxHitPoints + 1 brings any health at or below the maximum to -1 or lower, so the
    /// death path always runs.
    /// </summary>
    public void KillPLayer()
    {
        DamageSelf(maxHitPoints + 1);
    }

    public void FlatteningAnimation(bool value)
    {
        animator.SetBool("flattening", value);
    }
}
