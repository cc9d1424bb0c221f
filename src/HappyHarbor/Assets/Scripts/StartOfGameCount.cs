/*
 * Holds all players still while counting down timer seconds on screen and sliding this object from
 * its start position to where it was placed in the scene. Once both the slide and the countdown
 * are over, it frees the players, allows pausing, starts the random event countdown and hides the
 * counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartOfGameCount : MonoBehaviour
{
    [SerializeField] private Image countdownImage;
    private Text countdownText;

    private float currentPosX;
    private float currentPosY;
    private float currentPosZ;
    private float animationDuration = 3;

    [SerializeField] private float zoomPosY;
    [SerializeField] private float zoomPosZ;

    private Vector3 animationStart;
    private Vector3 defaultPos;

    private float transition = 0;

    public float timer = 3;

    private bool startGame = false;

    public bool zoom = false;

    void Awake()
    {
        currentPosX = transform.position.x;
        currentPosY = transform.position.y;
        currentPosZ = transform.position.z;
        defaultPos = new Vector3(currentPosX, currentPosY, currentPosZ);
        // zoom is read only here; when it is off, the start and end positions match and the slide
        // acts only as a delay.
        if (!zoom)
        {
            animationStart = defaultPos;
        }
        else
        {
            animationStart = new Vector3(0, zoomPosY, zoomPosZ);
        }
        countdownText = countdownImage.GetComponentInChildren<Text>();

    }

    void Update()
    {
        if (!startGame)
        {
            // Both must be done: with animationDuration 3 and timer 3, transition grows by 1/3 per
            // second and passes 1 after about 3 seconds, about when the timer reaches 0.
            if (transition > 1 && timer <= 0)
            {
                for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
                {
                    InGameManager.Instance.players[i].GetComponent<PlayerController>().canMove = true;
                }
                startGame = true;
                GameManager.Instance.isAbleToPause = true;
                RandomEventManager.instance.StartCountdown();
                countdownText.text = string.Empty;
                countdownImage.gameObject.SetActive(false);

            }
            else 
            {
                for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
                {
                    InGameManager.Instance.players[i].GetComponent<PlayerController>().canMove = false;
                }

                if (transition <= 1)
                {
                    transform.position = Vector3.Lerp(animationStart, defaultPos, transition);
                    transition += (Time.deltaTime * (1 / animationDuration));

                }
                timer -= Time.deltaTime;
                // Ceil rounds the time left up to whole seconds, so 2.4 s shows 3.
                countdownText.text = Mathf.Ceil(timer).ToString();
            }
        }
    }
}
