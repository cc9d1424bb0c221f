/*
 * Drives the timed random events of a match and the clock that counts down to its end.
 * StartCountdown launches the Countdown coroutine, which ticks once per second, updates the clock
 * text and compares elapsed seconds against eventSpawnTimes. On a match it first runs the warning
 * coroutine, which ends by starting the event. GetNextEvent picks the upcoming event by weighted
 * chance, and UpdateSpawnChance adjusts the weight of an event once it has played. Near the end,
 * the final event's warning takes the place of the random schedule.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RandomEventManager : MonoBehaviour
{
    // Instance of singleton class.
    public static RandomEventManager instance = null;
    
    [Tooltip("Disabling this will cause the spawn chances of the events to be modified dynamically")]
    public bool staticSpawnChances = true;

    [Tooltip("Events can be repeated")]
    public bool repeatEvents;

    [Range(0f, 1f)]
    public float eventReplayChance = 0.3f;

    [Header("Event management properties")]
    [SerializeField] private int gameDuration = 180;
    [SerializeField] private bool startEventsOnPlay = true;
    
    [Header("Event UI properties")]
    [SerializeField] private Image warningSpot;

    [SerializeField] private Text clockText;
    [SerializeField] private Color normalClockColor;
    [SerializeField] private Color eventClockColor;
    [SerializeField] private Color endClockColor;

    [SerializeField] private GameObject tooltipPanel;

    /// <summary>
    /// Elapsed seconds at which a random event starts; its warning begins WarningTime seconds
    /// earlier.
    /// </summary>
    [SerializeField] private List<float> eventSpawnTimes;
    [SerializeField] private List<RandomEvent> events;
    /// <summary>
    /// Played once near the end instead of a random pick, with its warning timed to finish as the
    /// clock reaches zero.
    /// </summary>
    [SerializeField] private RandomEvent finalEvent;

    private SoundManager soundManager;
    [SerializeField] public GameObject fogPrefab;
    [SerializeField] private Transform fogSpawnPoint;
    private GameObject fog;

    [SerializeField] private GameObject dragon;

    private void Awake()
    {
        // The first manager to wake becomes the shared instance, and any later one destroys its
        // own GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        soundManager = SoundManager.Instance;
    }

    /// <summary>
    /// Runs the warning phase for one event and then starts it: sound, event-specific setup,
    /// warning sprite and clock animation, a wait of WarningTime seconds, then cleanup and
    /// StartEvent.
    /// </summary>
    private IEnumerator StartWarningAnimation(RandomEvent e)
    {
        soundManager.PlaySoundAtPoint("AlarmBell", e.gameObject.transform.position, 1);

        e.DoStuffInWarning();
        GameObject dragonMove = null;
        // Siren songs swap in their music and spawn fog; firestorms spawn a dragon that is
        // destroyed when the warning ends.
        if (e is SirenSong)
        {
            soundManager.CallFadeOut(3);
            soundManager.SwapSong("Mermaid", e.WarningTime);
            fog = Instantiate(fogPrefab, fogSpawnPoint.position, fogSpawnPoint.rotation);
        }
        else if (e is Firestorm)
        {
            dragonMove = Instantiate(dragon);
            soundManager.SwapSong("SuddenDeathMusic", e.WarningTime);
        }

        warningSpot.GetComponent<Image>().sprite = e.WarningIndicator;
        warningSpot.gameObject.SetActive(true);

        clockText.transform.parent.GetComponent<Animator>().SetBool("start", true);
        if (e != finalEvent)
        {
            clockText.color = eventClockColor;
        }
        else
        {
            clockText.color = endClockColor;
        }

        yield return new WaitForSeconds(e.WarningTime);

        // For the final event the clock keeps its end colour and its animation stays on after the
        // warning.
        if (e != finalEvent)
        {
            clockText.color = normalClockColor;
            clockText.transform.parent.GetComponent<Animator>().SetBool("start", false);
        }
        else
        {
            clockText.color = endClockColor;
        }

        warningSpot.gameObject.SetActive(false);
        if (e is Firestorm)
        {
            DestroyObject(dragonMove);
        }
        e.isVibrating = false;
        e.StartEvent();
    }

    /// <summary>
    /// The counter starts at 0 and the clock shows gameDuration minus it; for example, gameDuration
    /// 180 after 45 ticks leaves 135 seconds, shown as "02 : 15".
    /// </summary>
    private IEnumerator Countdown()
    {
        int currentDuration = 0;
        bool finalStarted = false;
        RandomEvent e = GetNextEvent();

        while (true)
        {
            var mins = (gameDuration - currentDuration) / 60;
            var secs = (gameDuration - currentDuration) % 60;

            clockText.text = mins.ToString("D2") + " : " + secs.ToString("D2");

            yield return new WaitForSeconds(1f);

            currentDuration++;
            // Random events run only before the final event's warning window; with gameDuration
            // 180 and a final WarningTime of 15, the final warning starts at tick 165.
            if (currentDuration < gameDuration - finalEvent.WarningTime)
            {
                if (e != null)
                {
                    // Each spawn time is checked twice: its warning starts at spawnTime minus
                    // WarningTime (60 and 10 give tick 50), and at spawnTime itself a new event is
                    // drawn. Matching is exact equality with the whole-second counter, so only
                    // values that land on whole seconds fire.
                    foreach (var spawnTime in eventSpawnTimes)
                    {
                        if (currentDuration == spawnTime - e.WarningTime)
                        {
                            StartCoroutine(StartWarningAnimation(e));
                        }

                        if (currentDuration == spawnTime)
                        {
                            // The event that just reached its spawn time has its weight adjusted
                            // before the next draw, so with repeatEvents off it cannot be chosen
                            // again.
                            UpdateSpawnChance(e);
                            e = GetNextEvent();
                            if (e == null)
                            {
                                Debug.Log("RandomEventManager: No valid event to play!");
                                break;
                            }
                        }
                    }
                }

            }
            else if (!finalStarted)
            {
                StartCoroutine(StartWarningAnimation(finalEvent));
                finalStarted = true;
            }

            // Exits at tick gameDuration + 1, so the last clock text shown is "00 : 00".
            if (currentDuration > gameDuration) break;

        }
    }

    /// <summary>
    /// Weighted pick: a random point between 0 and the weight sum is walked through the events,
    /// subtracting each weight until the point falls inside one. For example, weights 2, 1, 1 and a
    /// point of 2.5 leave 0.5 after the first, which is under 1, so the second is chosen. If every
    /// weight is zero, nothing is below 0 and null is returned.
    /// </summary>
    private RandomEvent GetNextEvent()
    {
        var sum = events.Sum(e => e.SpawnChance);
        var pos = Random.Range(0.00f, sum);
        RandomEvent result = null;
        foreach (var e in events)
        {
            if (pos < e.SpawnChance)
            {
                result = e;
                break;
            }

            pos -= e.SpawnChance;
        }

        return result;
    }

    /// <summary>
    /// Without repeats the weight drops to zero. With repeats and dynamic chances it is multiplied
    /// by eventReplayChance, so 1 becomes 0.3 and then 0.09. With static chances it is left as is.
    /// </summary>
    private void UpdateSpawnChance(RandomEvent e)
    {
        if (!repeatEvents)
        {
            e.SpawnChance = 0f;
            return;
        }

        if (staticSpawnChances)
        {
            return;
        }

        e.SpawnChance *= eventReplayChance;
    }

    /// <summary>
    /// This is the public entry that starts the clock and the event schedule; when
    /// startEventsOnPlay is off, no countdown runs.
    /// </summary>
    public void StartCountdown()
    {
        if (!startEventsOnPlay)
        {
            return;
        }

        StartCoroutine(Countdown());
    }
}
