/*
 * Runs the main menu as a small state machine. Each ChangeState method toggles between the main
 * panel and one sub-panel, swaps which GameObject is active, and gives focus back to firstSelected
 * on return. Buttons call these methods to open a panel, and while a sub-panel is open Update
 * polls every player's Back button and calls the same method to close it. The tutorial choices
 * only write the next game state to GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
	public enum MenuState
	{
		menustate,
		playstate,
		controlsstate,
		settingsstate,
		recipesstate,
		tutorialstate,
		creditsstate
	}

	public GameObject mainMenu;
	public GameObject controllerMenu;
	public GameObject recipesMenu;
	public GameObject settingsMenu;
	public GameObject creditsMenu;
	public Button firstSelected;

	public MenuState menuState;

	/// <summary>
	/// Selecting a button at start gives controller navigation a focus, and each return to the main
	/// panel selects it again for the same reason.
	/// </summary>
	private void Start()
	{
		menuState = MenuState.menustate;
		firstSelected.Select();
	}

	private void Update()
	{
		if (menuState == MenuState.controlsstate)
		{
			// Axis names are 1-based, so with two players this checks Back_1 and Back_2.
			for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
			{
				if (Input.GetButtonDown("Back_" + (i + 1).ToString()))
				{
					ChangeStateControllerMenu();
				}
			}
		}
		if (menuState == MenuState.recipesstate)
		{
			for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
			{
				if (Input.GetButtonDown("Back_" + (i + 1).ToString()))
				{
					ChangeStateRecipesMenu();
				}
			}
		}
		if (menuState == MenuState.settingsstate)
		{
			for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
			{
				if (Input.GetButtonDown("Back_" + (i + 1).ToString()))
				{
					ChangeStateSettingsMenu();
				}
			}
		}
		if (menuState == MenuState.creditsstate)
		{
			for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
			{
				if (Input.GetButtonDown("Back_" + (i + 1).ToString()))
				{
					ChangeStateCreditsMenu();
				}
			}
		}
	}

	/// <summary>
	/// In any state other than these two, the call does nothing.
	/// </summary>
	public void ChangeStateControllerMenu()
	{
		if (menuState == MenuState.menustate)
		{
			menuState = MenuState.controlsstate;
			mainMenu.SetActive(false);
			controllerMenu.SetActive(true);
		}
		else if (menuState == MenuState.controlsstate)
		{
			menuState = MenuState.menustate;
			controllerMenu.SetActive(false);
			mainMenu.SetActive(true);
			firstSelected.Select();
		}
	}

	public void ChangeStateCreditsMenu()
	{
		if (menuState == MenuState.menustate)
		{
			menuState = MenuState.creditsstate;
			mainMenu.SetActive(false);
			creditsMenu.SetActive(true);
			// Entering credits swaps the music and leaving reverts it, so these two calls must
			// stay paired.
			SoundManager.Instance.SwapSong("Credits");
		}
		else if (menuState == MenuState.creditsstate)
		{
			menuState = MenuState.menustate;
			creditsMenu.SetActive(false);
			mainMenu.SetActive(true);
			firstSelected.Select();
			SoundManager.Instance.RevertSwap();
		}
	}

	public void ChangeStateSettingsMenu()
	{
		if (menuState == MenuState.menustate)
		{
			menuState = MenuState.settingsstate;
			mainMenu.SetActive(false);
			settingsMenu.SetActive(true);
			// Finds the slider by a path under this object, so renaming SettingsMenu, Resolution
			// or Slider breaks this lookup.
			transform.Find("SettingsMenu").Find("Resolution").Find("Slider").GetComponent<Slider>().Select();
		}
		else if (menuState == MenuState.settingsstate)
		{
			menuState = MenuState.menustate;
			settingsMenu.SetActive(false);
			mainMenu.SetActive(true);
			firstSelected.Select();
		}
	}

	public void ChangeStateRecipesMenu()
	{
		if (menuState == MenuState.menustate)
		{
			menuState = MenuState.recipesstate;
			mainMenu.SetActive(false);
			recipesMenu.SetActive(true);
			// Needs a RecipesMenu component on this same object; focus goes to the first Button
			// found under its buttonsForRecipes.
			GetComponent<RecipesMenu>().buttonsForRecipes.GetComponentInChildren<Button>().Select();
			GetComponent<RecipesMenu>().StartButtonAnimations();
		}
		else if (menuState == MenuState.recipesstate)
		{
			menuState = MenuState.menustate;
			recipesMenu.SetActive(false);
			mainMenu.SetActive(true);
			firstSelected.Select();
		}
	}

	public void LoadTutorialYes()
	{
		// Only records the choice; nothing is loaded here.
		GameManager.Instance.nextGS = GameManager.GameState.tutorialscene;
	}

	public void LoadTutorialNo()
	{
		GameManager.Instance.nextGS = GameManager.GameState.gamescene;
	}

	public void QuitGame()
	{
		Application.Quit();
	}
}
