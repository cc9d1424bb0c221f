/*
 * Runs a co-op lobby for four controllers. Each player uses the stick to move between an
 * unassigned middle slot and two teams of at most two, locks in with PickUp, and rerolls a colour
 * with Interact while unlocked. Update polls these inputs every frame, redraws each player's panel
 * and re-checks whether the game may start. When it may and any Pause is pressed, empty places are
 * filled with grey inactive players, the choices are copied into GameManager and the tutorial menu
 * takes over. Back returns to the main menu instead, and both exits reset the choices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COOPMenu : MonoBehaviour
{
	/// <summary>
	/// Per-controller lobby state: side 0 means unassigned, 1 and 2 are the teams, and a
	/// playerPrefab of -1 marks a mesh not yet chosen.
	/// </summary>
	public struct Player
	{
		public int id;
		public bool locked;
		public int side;
		public GameObject panel;
		public bool inChange;
        public bool isInactive;
        public Color color;
		public int playerPrefab;
	}

	[SerializeField] GameObject panelPrefab;
	[SerializeField] List<Color> playerColors;
	[SerializeField] GameObject mainMenu;
	[SerializeField] GameObject tutorialMenu;
	[SerializeField] Button tutorialButton;
	[SerializeField] Text pressStartText;
	[SerializeField] Text changeColorText;

	int playerCount;
	Player[] players;
	/// <summary>
	/// Player counts per team at indices 1 and 2; index 0 is never counted, and each team is held
	/// to at most two.
	/// </summary>
	int[] sides;
	bool startGame;
	Color defaultColor;

	/// <summary>
	/// Cooldown after each side move, also passed to the panels as their transition time.
	/// </summary>
	[SerializeField] float timeBetweenChanges = 0.5f;

	private void Awake()
	{
		InitialiseVariables();
	}

	private void Update()
	{
		// startGame still holds the previous frame's result, since CheckStartGame runs later in
		// this method.
		if (startGame)
		{
            pressStartText.gameObject.SetActive(true);
            changeColorText.gameObject.SetActive(false);

            // For going to next level
            if (InputManager.Pause(1) || InputManager.Pause(2) || InputManager.Pause(3) || InputManager.Pause(4))
			{
				// Each unassigned controller takes the first team with room, trying 1 before 2;
				// with teams of 1 and 2 players it joins team 1.
				for (int i = 0; i < 4; i++)
				{
					if (players[i].side == 0)
					{
						for (int j = 1; j < 3; j++)
						{
							if (sides[j] < 2)
							{
                                // Assigning an inactive spot to the unassigned controllers
								sides[j]++;
								players[i].side = j;
								players[i].isInactive = true;
								players[i].color = Color.grey;

								players[i].playerPrefab = 0;
								break;
							}
						}
					}
				}

				// Both GameManager lists get identical settings; id + 1 is the 1-based number that
				// InputManager's axis names use.
				for (int i = 0; i < 4; i++)
				{
					// Set the controller
					GameManager.Instance.controllers[i].SetController(players[i].id + 1, players[i].side, players[i].color, players[i].isInactive, players[i].playerPrefab);
					GameManager.Instance.standardControllerSettings[i].SetController(players[i].id + 1, players[i].side, players[i].color, players[i].isInactive, players[i].playerPrefab);
				}
				ResetVariables();
                gameObject.SetActive(false);
				tutorialMenu.SetActive(true);
                tutorialButton.Select();
            }
		}
		else
		{
            pressStartText.gameObject.SetActive(false);
            changeColorText.gameObject.SetActive(true);
		}
		CheckStateChange();
		CheckSideChange();
		CheckChangeColor();
		UpdateUI();
		CheckStartGame();
		CheckExitMenu();
	}

	void InitialiseVariables()
	{
		playerCount = 4;
		startGame = false;
		defaultColor = Color.grey;
		players = new Player[playerCount];
		sides = new int[3] { 0, 0, 0 };

		//Set default so we know it's invalid
		for (int i = 0; i < playerCount; i++)
		{
			// Mesh indices start at -1 so GiveRandomMesh, which checks every player, does not
			// treat slots not yet filled as holding mesh 0.
			players[i].playerPrefab = -1;
		}

		for (int i = 0; i < playerCount; i++)
		{
			players[i].id = i;
			players[i].locked = false;
			players[i].side = 0;
			// Panels are created once here under the "Controller Space" child; ResetVariables
			// keeps them.
			players[i].panel = Instantiate(panelPrefab, transform.Find("Controller Space"));
            players[i].isInactive = false;
            players[i].color = GiveRandomColor();
			players[i].playerPrefab = GiveRandomMesh();
		}
	}

	void ResetVariables()
	{
		sides[1] = 0;
		sides[2] = 0;
		for (int i = 0; i < playerCount; i++)
		{
			players[i].id = i;
			players[i].locked = false;
			players[i].side = 0;
			players[i].inChange = false;
			players[i].isInactive = false;
			// Each reroll sees the other players' colours and this player's old one, so the new
			// colour differs from all of them.
			players[i].color = GiveRandomColor();
			players[i].playerPrefab = GiveRandomMesh();
		}
	}

	void CheckExitMenu()
	{
		for (int i = 0; i < playerCount; i++)
		{
			if (InputManager.Back(i + 1))
			{
				// Only the player who pressed Back has its panel set to the middle, with no
				// transition time.
				players[i].panel.GetComponent<ControllerPanel>().SetUI(0, players[i].color, players[i].locked, 0.0f);
				ResetVariables();
				gameObject.SetActive(false);
				mainMenu.SetActive(true);
				mainMenu.GetComponentInChildren<Button>().Select();
				mainMenu.GetComponentInChildren<Button>().OnSelect(null);
			}
		}
	}

	void CheckStateChange()
	{
		for (int i = 0; i < playerCount; i++)
		{
			if (InputManager.PickUp(i + 1))
			{
				// Only a player standing on a team can lock or unlock.
				if (players[i].side != 0)
				{
					players[i].locked = !players[i].locked;
				}
			}
		}
	}

	void CheckSideChange()
	{
		for (int i = 0; i < playerCount; i++)
		{
			if (players[i].locked == false)
			{
				// inChange is set by MovePlayer, so a held stick moves one step per cooldown.
				if (players[i].inChange == false)
				{
					// Left moves the player from the middle to team 1 if it has room, or from team
					// 2 back to the middle, and right mirrors this. For example, if team 1 already
					// has two players, a middle player pushing left stays put.
					if (InputManager.HorizontalMovement(i + 1) < -0.9f)
					{
						if (players[i].side == 0 && sides[1] < 2)
						{
							StartCoroutine(MovePlayer(i));
							players[i].side = 1;
							sides[1]++;

						}
						else if (players[i].side == 2)
						{
							StartCoroutine(MovePlayer(i));
							players[i].side = 0;
							sides[2]--;
						}
					}
					if (InputManager.HorizontalMovement(i + 1) > 0.9f)
					{
						if (players[i].side == 1)
						{
							StartCoroutine(MovePlayer(i));
							players[i].side = 0;
							sides[1]--;
						}
						else if (players[i].side == 0 && sides[2] < 2)
						{
							StartCoroutine(MovePlayer(i));
							players[i].side = 2;
							sides[2]++;
						}
					}
				}
			}
		}
	}

	void UpdateUI()
	{
		for (int i = 0; i < playerCount; i++)
		{
			players[i].panel.GetComponent<ControllerPanel>().SetUI(players[i].side, players[i].color, players[i].locked, timeBetweenChanges);
		}
	}

	void CheckStartGame()
	{
		startGame = true;

		// Both teams need a player unless cheats are on.
		if (sides[1] == 0 || sides[2] == 0)
		{
			if (!GameManager.Instance.cheatsOn)
			{
				startGame = false;
			}
		}

		for (int i = 0; i < playerCount; i++)
		{
			// Everyone on a team must be locked; players left in the middle do not block the
			// start.
			if (players[i].side != 0 && players[i].locked == false)
			{
				startGame = false;
			}
		}
	}

	public int GiveRandomMesh()
	{
		bool repeat;
		int index;
		do
		{
			repeat = false;
			// Draws from 0 to 4, since the upper bound is exclusive, until the index is held by no
			// player.
			index = Random.Range(0, 5);
			for (int i = 0; i < playerCount; i++)
			{
				if (players[i].playerPrefab == index)
				{
					repeat = true;
				}
			}
		} while (repeat);

		return index;
	}

	public Color GiveRandomColor()
	{
		bool repeat;
		int index;
		do
		{
			repeat = false;
			index = Random.Range(0, playerColors.Count);
			for (int i = 0; i < playerCount; i++)
			{
				if(players[i].color == playerColors[index])
				{
					repeat = true;
				}
			}
		} while (repeat);

		return playerColors[index];
	}

	void CheckChangeColor()
	{
		for (int i = 0; i < playerCount; i++)
		{
			if (!players[i].locked)
			{
				if (InputManager.Interact(i + 1))
				{
					players[i].color = GiveRandomColor();
				}
			}
		}
	}

	IEnumerator MovePlayer(int i)
	{
		// StartCoroutine runs this up to the yield at once, so the flag is set in the same frame
		// as the move.
		players[i].inChange = true;
		yield return new WaitForSeconds(timeBetweenChanges);
		players[i].inChange = false;
	}
}
