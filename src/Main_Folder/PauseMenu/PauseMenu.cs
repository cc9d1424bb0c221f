/*
 * Runs the pause menu for each player. Update checks each player's numbered Pause_ and Back_
 * buttons. While the game runs, a Pause press opens the menu. While paused, Back goes back one
 * screen or resumes, and Pause resumes from any screen. currentPauseState tracks whether the main
 * pause screen, the settings screen or the recipes screen is showing. Pause stores and hides four
 * in-game HUD objects, and Resume restores them, so every Resume must follow a Pause: before the
 * first Pause, initialState is all false and Resume would hide the HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public GameObject pauseMenuUi;
    public GameObject settingsMenuUi;
    public GameObject recipesMenuUI;


    public Button ResumeButton;

    private Button buttonToSelect;

    /// <summary>
    /// Only moves between pausemenu and either other screen. The two Change methods never go
    /// straight from settings to recipes.
    /// </summary>
    public PauseState currentPauseState;

    /// <summary>
    /// Set by the press that paused the game and cleared when a Pause button is released. A later
    /// Pause press can only resume once this is cleared.
    /// </summary>
    bool startButtonIsPressed;


    /// <summary>
    /// Active flags saved by Pause, in this order: panelUi, shipsHealthUi, recipesUi, eventsUi.
    /// </summary>
    private bool[] initialState;

    private void Start()
    {
        currentPauseState = PauseState.pausemenu;
        initialState = new bool[4];
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameManager.Instance.gameIsPaused)
        {
            // Player numbers start at 1, so with two players the axes Pause_1 and Pause_2 are
            // checked.
            for (int i = 1; i <= GameManager.Instance.numberOfPlayers; i++)
            {
                // Pausing is allowed when GameManager permits it or when the tutorial is running.
                if (Input.GetButtonDown("Pause_" + i) && (GameManager.Instance.isAbleToPause || TutorialManager.Instance.tutorial))
                {
                    if (!GameManager.Instance.gameIsPaused)
                    {
                        // Boosting is turned back on only when a Back button is released while the
                        // game is unpaused, not by Resume.
                        InGameManager.Instance.canBoost = false;
                        startButtonIsPressed = true;
                        Pause();
                    }
                }
                else
                {
                    if (Input.GetButtonUp("Back_" + i))
                    {
                        InGameManager.Instance.canBoost = true;
                    }
                }
            }
        }
        else
        {
            for (int i = 1; i <= GameManager.Instance.numberOfPlayers; i++)
            {
                if (Input.GetButtonUp("Pause_" + i))
                {
                    startButtonIsPressed = false;
                }

                if (Input.GetButtonDown("Back_" + i))
                {
                    if (currentPauseState == PauseState.pausemenu)
                    {
                        Resume();
                    }
                    else if (currentPauseState == PauseState.settingsmenu)
                    {
                        BackToPauseMenu();
                    }
                    else if (currentPauseState == PauseState.recipesmenu)
                    {
                        BackToPause();
                    }
                }
                else if (Input.GetButtonDown("Pause_" + i) && !startButtonIsPressed)
                {

                    // Returns to the main screen first, so currentPauseState is pausemenu again
                    // and the next pause opens on the main screen.
                    if (currentPauseState == PauseState.settingsmenu)
                    {
                        BackToPauseMenu();
                    }
                    else if (currentPauseState == PauseState.recipesmenu)
                    {
                        BackToPause();
                    }
                    Resume();
                }
            }
        }
    }

    public void Resume()
    {
        SoundManager.Instance.UnpauseSFX();
        pauseMenuUi.SetActive(false);
       
        GameManager.Instance.Resume();
        OtherUISetActive(true);
    }

    public void Pause()
    {
        SoundManager.Instance.PauseSFX();
        pauseMenuUi.SetActive(true);
        
        // Puts UI focus on Resume so controller navigation starts there.
        ResumeButton.Select();
     
        GameManager.Instance.Pause();

        OtherUISetActive(false);
    }

    /// <summary>
    /// Resumes before setting nextGS, so the time scale or pause flag that GameManager.Resume
    /// handles is reset before the state changes.
    /// </summary>
    public void Menu()
    {
        GameManager.Instance.Resume();
        GameManager.Instance.nextGS = GameManager.GameState.mainmenu;
    }

    public void BackToPauseMenu()
    {
        settingsMenuUi.SetActive(false);
        pauseMenuUi.SetActive(true);

        ResumeButton.Select();

        ChangePauseState();
    }

    public void BackToPause()
    {
        recipesMenuUI.SetActive(false);
        pauseMenuUi.SetActive(true);
        ResumeButton.Select();

        ChangeRecipeState();
    }

    /// <summary>
    /// Toggles the state: settingsmenu becomes pausemenu, and pausemenu becomes settingsmenu. In
    /// recipesmenu it does nothing. The same method enters settings and, from BackToPauseMenu,
    /// leaves them.
    /// </summary>
    public void ChangePauseState()
    {
        if(currentPauseState == PauseState.settingsmenu){
            currentPauseState = PauseState.pausemenu;
        }
        else if(currentPauseState == PauseState.pausemenu){
            currentPauseState = PauseState.settingsmenu;
        }

    }

    public void ChangeRecipeState()
    {
        if (currentPauseState == PauseState.recipesmenu)
        {
            currentPauseState = PauseState.pausemenu;
        }
        else if (currentPauseState == PauseState.pausemenu)
        {
            // Finds the first Button under RecipesMenu/Buttons in the in-game pause UI once, then
            // keeps it for later visits.
            if(buttonToSelect == null)
            {
                buttonToSelect = InGameManager.Instance.pauseUi.transform.Find("RecipesMenu").Find("Buttons").GetComponentInChildren<Button>();
            }
            buttonToSelect.Select();

            currentPauseState = PauseState.recipesmenu;
        }
    }

    public void QuitButton(){
        Application.Quit();
    }


    public void LoadGameScene(){
        GameManager.Instance.Resume();
        GameManager.Instance.nextGS = GameManager.GameState.gamescene;
    }

    public void Victory(){
        GameManager.Instance.Resume();
    }

    /// <summary>
    /// With false, saves each HUD object's current active flag and then hides it. With true,
    /// restores the saved flags instead of forcing the objects on, so a panel that was already
    /// hidden stays hidden.
    /// </summary>
    private void OtherUISetActive(bool value)
    {
        if (value == false)
        {
            initialState[0] = InGameManager.Instance.panelUi.activeSelf;
            InGameManager.Instance.panelUi.SetActive(value);
            initialState[1] = InGameManager.Instance.shipsHealthUi.activeSelf;
            InGameManager.Instance.shipsHealthUi.SetActive(value);
            initialState[2] = InGameManager.Instance.recipesUi.activeSelf;
            InGameManager.Instance.recipesUi.SetActive(value);
            initialState[3] = InGameManager.Instance.eventsUi.activeSelf;
            InGameManager.Instance.eventsUi.SetActive(value);
        }
        else
        {
            InGameManager.Instance.panelUi.SetActive(initialState[0]);
            InGameManager.Instance.shipsHealthUi.SetActive(initialState[1]);
            InGameManager.Instance.recipesUi.SetActive(initialState[2]);
            InGameManager.Instance.eventsUi.SetActive(initialState[3]);

        }
        
    }

    public enum PauseState{
        pausemenu,
        settingsmenu,
        recipesmenu
    }
}
