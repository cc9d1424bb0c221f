/*
 * Runs the side-selection screen, where each controller pushes its console icon left to team 1 or
 * right to team 2, with at most two players per side. Players confirm ready with PickUp. Once
 * every player is ready, or cheats are on and any player is ready, the chosen sides go into
 * GameManager.playerSide and the tutorial prompt opens. Per-player state lives in a SideSelect
 * array, and each move is animated by lerping the icon while touch_controller blocks further
 * input. BackPlayButton snaps the icons back and clears all state; PlayGame re-enables the Update
 * loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayeMenu : MonoBehaviour
{
    public GameObject playerSideMenu, tutorialSelect;
    public Button yesNo;

    public struct SideSelect
    {
        /// <summary>
        /// Position on the screen: -1 for the left team, 0 for the centre, 1 for the right team.
        /// </summary>
        public int flag_controller;
        /// <summary>
        /// True while the icon is moving; it blocks confirming, Back-to-unready and further pushes.
        /// </summary>
        public bool touch_controller;
        public Vector3 startPos;
        public Vector3 endPos;
        public float lerpTime;
        public float currentLerpTime;
        public bool lerpTransform;
        public bool ready;
    }


    public GameObject[] console;
    public GameObject[] A_button;
    public GameObject[] Ready_img;
    /// <summary>
    /// The ready checks read entries 0 to 3 directly, so numberOfPlayers must be at least four.
    /// </summary>
    private SideSelect[] players;

    /// <summary>
    /// While any player is ready, Back un-readies that player instead of leaving the menu.
    /// </summary>
    bool anyPlayerReady=false;
    /// <summary>
    /// Player counts on the left and right sides, each capped at 2 when joining from the centre.
    /// </summary>
    int team1 = 0, team2 = 0;

    public GameObject mainMenu;
    public GameObject playMenu;
    public Button playMenuButton;
    public int numberOfPlayers;

    public float lerpDuration;
    public float sensitivity;
    public float distance = 450;

    /// <summary>
    /// When false, Update does nothing; BackPlayButton clears it and PlayGame sets it.
    /// </summary>
    bool flag_play = true;

    bool inTutorialSelect;
    // Use this for initialization
    void Start()
    {
        // Time.deltaTime drives the icon lerps, so time must be running.
        Time.timeScale = 1;
        // Scales the slide distance by the chosen screen width; for example, 450 at width 1280
        // gives about 290.9. It reads Settings' option list, so that list must already be built.
        distance = distance * transform.root.GetComponent<Settings>().GetCurrentWidth() / 1980;
        players = new SideSelect[numberOfPlayers];
        for(int i = 0; i < numberOfPlayers; i++)
        {
            players[i].lerpTime = lerpDuration;
            players[i].currentLerpTime = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (flag_play)
        {
            if (GameManager.Instance.cheatsOn)
            {
                if (players[0].ready || players[1].ready || players[2].ready || players[3].ready)
                {
                    // i is 1-based here. A left player gets side 1 and a right player side 2,
                    // while a centre player leaves its entry unchanged.
                    for (int i = 1; i <= numberOfPlayers; i++)
                    {
                        if (players[i - 1].flag_controller == -1)
                            GameManager.Instance.playerSide[i - 1] = 1;
                        if(players[i - 1].flag_controller == 1)
                            GameManager.Instance.playerSide[i - 1] = 2;

                    }
                    playerSideMenu.SetActive(false);
                    tutorialSelect.SetActive(true);
                    yesNo.Select();
                }
            }
            else if (players[0].ready && players[1].ready && players[2].ready && players[3].ready)
            {
                for (int i = 1; i <= numberOfPlayers; i++)
                {
                    if (players[i-1].flag_controller == -1)
                        GameManager.Instance.playerSide[i - 1] = 1;
                    if (players[i-1].flag_controller == 1)
                        GameManager.Instance.playerSide[i - 1] = 2;

                }
                playerSideMenu.SetActive(false);
                tutorialSelect.SetActive(true);
                yesNo.Select();
                inTutorialSelect = true;
            }


            for (int i = 0; i < numberOfPlayers; i++)
            {
                // A player in the centre has nothing to confirm, so the A prompt is hidden.
                if (players[i].flag_controller == 0)
                    A_button[i].SetActive(false);

                // Confirming requires being on a side and not moving.
                if (Input.GetButtonDown("PickUp_"+(i+1).ToString()) && !players[i].touch_controller && players[i].flag_controller != 0)
                {
                    A_button[i].SetActive(false);
                    Ready_img[i].SetActive(true);
                    anyPlayerReady = true;
                    players[i].ready = true;
                }

                // With nobody ready, Back returns to the main menu and resets this screen.
                if (Input.GetButtonDown("Back_" + (i + 1).ToString()) && !anyPlayerReady)
                {
                    mainMenu.SetActive(true);
                    playMenu.SetActive(false);
                    playMenuButton.Select();
                    BackPlayButton();
                }
                else if(Input.GetButtonDown("Back_" + (i + 1).ToString()) && players[i].ready && !players[i].touch_controller)
                {
                    A_button[i].SetActive(true);
                    Ready_img[i].SetActive(false);
                    players[i].ready = false;
                    // Recomputed so Back can leave the menu again once nobody is ready.
                    anyPlayerReady = players[0].ready || players[1].ready || players[2].ready || players[3].ready;
                }

                // A push past sensitivity moves one step left. A centre player joins team 1 if it
                // has room, and a right player returns to the centre and leaves team 2. The checks
                // are ordered so that one push makes only one step.
                if (Input.GetAxisRaw("Horizontal_" + (i + 1).ToString()) < -sensitivity && !players[i].touch_controller && !players[i].ready)
                {
                    if (players[i].flag_controller == 0)
                    {
                        if (team1 < 2)
                        {
                            players[i].touch_controller = true;
                            players[i].startPos = console[i].transform.position;
                            players[i].endPos = console[i].transform.position - new Vector3(1, 0, 0) * distance;
                            players[i].lerpTransform = true;
                            players[i].currentLerpTime += Time.deltaTime;
                            players[i].lerpTime += Time.deltaTime;
                            players[i].flag_controller = -1;
                            team1++;
                        }


                    }
                    // This runs after the centre check, but that check never sets the flag to 1,
                    // so a centre player cannot step twice.
                    if (players[i].flag_controller == 1)
                    {
                        players[i].touch_controller = true;
                        players[i].startPos = console[i].transform.position;
                        players[i].endPos = console[i].transform.position - new Vector3(1, 0, 0) * distance;
                        players[i].lerpTransform = true;
                        players[i].currentLerpTime += Time.deltaTime;
                        players[i].lerpTime += Time.deltaTime;
                        players[i].flag_controller = 0;
                        team2--;
                    }



                }
                else if (Input.GetAxisRaw("Horizontal_" + (i + 1).ToString()) > sensitivity && !players[i].touch_controller && !players[i].ready)
                {
                    if (players[i].flag_controller == 0)
                    {
                        if (team2 < 2)
                        {
                            players[i].touch_controller = true;
                            players[i].startPos = console[i].transform.position;
                            players[i].endPos = console[i].transform.position + new Vector3(1, 0, 0) * distance;
                            players[i].lerpTransform = true;
                            players[i].currentLerpTime += Time.deltaTime;
                            players[i].lerpTime += Time.deltaTime;
                            players[i].flag_controller = 1;
                            team2++;
                        }

                    }
                    if (players[i].flag_controller == -1)
                    {
                        players[i].touch_controller = true;
                        players[i].startPos = console[i].transform.position;
                        players[i].endPos = console[i].transform.position + new Vector3(1, 0, 0) * distance;
                        players[i].lerpTransform = true;
                        players[i].currentLerpTime += Time.deltaTime;
                        players[i].lerpTime += Time.deltaTime;
                        players[i].flag_controller = 0;
                        team1--;
                    }

                }

                // The fraction r is currentLerpTime over lerpTime. Vector3.Lerp clamps r to 1, so
                // the frame that passes the end lands exactly on endPos. That frame also frees the
                // player for input and shows the A prompt if the player is on a side.
                if (players[i].lerpTransform)
                {
                    players[i].currentLerpTime += Time.deltaTime;
                    float r = players[i].currentLerpTime / players[i].lerpTime;
                    console[i].transform.position = Vector3.Lerp(players[i].startPos, players[i].endPos, r);

                    if (players[i].currentLerpTime > players[i].lerpTime)
                    {
                        players[i].lerpTransform = false;
                        players[i].currentLerpTime = 0f;
                        players[i].touch_controller = false;
                        if (players[i].flag_controller != 0)
                            A_button[i].SetActive(true);
                    }

                }
            }
        }
    }
    public void PlayGame()
    {
        flag_play = true;
    }

    /// <summary>
    /// Snaps each side icon back by distance toward the centre without animation, then resets every
    /// player's state and both team counts.
    /// </summary>
    public void BackPlayButton()
    {
        flag_play = false;
        for(int i = 0; i < numberOfPlayers; i++)
        {
            A_button[i].SetActive(false);
            Ready_img[i].SetActive(false);

            if (players[i].flag_controller == -1)
                console[i].transform.position = new Vector3(console[i].transform.position.x + distance, console[i].transform.position.y, console[i].transform.position.z);
            else if (players[i].flag_controller == 1)
                console[i].transform.position = new Vector3(console[i].transform.position.x - distance, console[i].transform.position.y, console[i].transform.position.z);

            players[i].flag_controller = 0;
            players[i].touch_controller = false;
            players[i].lerpTime = lerpDuration;
            players[i].currentLerpTime = 0;
            players[i].lerpTransform = false;
            players[i].ready = false;
            team1 = 0;
            team2 = 0;

        }
    }
}
