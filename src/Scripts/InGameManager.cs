using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

/// <summary>
/// Per-scene holder of ships, player objects and UI prefabs. The first instance becomes Instance,
/// and later ones don't replace it.
/// </summary>
public class InGameManager : MonoBehaviour
{
	public const int FIRST_SHIP = 0;
	public const int SECOND_SHIP = 1;

	public static InGameManager Instance = null;
	private bool[] pirateMaterialSet;

	// Reference to the various ships to fix
	public GameObject[] ships = new GameObject[2];
	public GameObject[] shipsTileManager = new GameObject[2];
	public List<Tiles> walkableTiles;

	// Shortcuts to players
	public GameObject[] players;

	// Prefabs for the different ui elements
	public GameObject pauseUi;
	public GameObject panelUi;
	public GameObject shipsHealthUi;
	public GameObject recipesUi;
	public GameObject specialCannon;
	public Vector3 specialCannonPosition;
	public GameObject eventsUi;

	// Prefab references for various prefabs
	public GameObject water;
	public ReplacementList replacementList;

	// Extra materials references
	public Material baseMaterial;
	public Material highlightMaterial;
	public float highlightRatio = 5;

	// Cheat variables
	public bool noSink;
	public bool canBoost;

	// Waypoints for AI
	private PathfindingData[] pfData = new PathfindingData[2];

	// Init
	private void Awake()
	{
		// Sinking starts disabled on every load, whatever the inspector value is.
		noSink = true;

		if (Instance == null)
		{
			Instance = this;
		}

		// Set the player numbers based on GameManager
		players = new GameObject[GameManager.Instance.numberOfPlayers];
		for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
		{
			players[i] = null;
		}
		pirateMaterialSet = new bool[GameManager.Instance.numberOfPlayers];
	}

	/// <summary>
	/// i indexes both players and the GameManager controllers, so it must be below numberOfPlayers.
	/// </summary>
	public void SetPlayer(GameObject player, int i)
	{
		players[i] = player;
		//Set the input manager for the players, based on GameManager
		players[i].GetComponent<PlayerController>().SetId(GameManager.Instance.controllers[i].GetID());
		//Set the inputmanager for the player
		players[i].GetComponent<PlayerController>().controllerNumber = GameManager.Instance.controllers[i].GetControllerNumber();
		//Set which team the players are on
		players[i].GetComponent<PlayerController>().playerTeam = GameManager.Instance.controllers[i].GetTeam();
		//Set if the player is on or inactive
		players[i].GetComponent<PlayerController>().isInactive = GameManager.Instance.controllers[i].GetInactive();
		//Set the colour based on GameManager

		// Emissiveness for this material
		if (!pirateMaterialSet[i])
		{
			players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].color = GameManager.Instance.controllers[i].GetColor();
			players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].EnableKeyword("_EMISSION");
			// Emission is enabled but the colour is multiplied by 0, so the emission is black.
			players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", GameManager.Instance.controllers[i].GetColor() * 0);
			pirateMaterialSet[i] = true;
		}
    }

	private void LateUpdate()
	{
		// Set the player colors live
		for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
		{
			if (players[i] != null)
			{
				Transform t = players[i].transform.Find("pirate");

				if (t != null)
				{
					Renderer r = t.GetComponent<Renderer>();

					if (r != null)
					{
						r.materials[0].color = GameManager.Instance.controllers[i].GetColor();
					}
				}
			}
		}
	}

	// Getters
	public GameObject GetShip(int i)
	{
		return ships[i];
	}

	public GameObject GetPlayer(int i)
	{
		return players[i];
	}

	public PathfindingData GetShipWaypoints(int index)
	{
		// Built once per ship and then cached. index must be 0 or 1, and later tile changes are
		// not picked up.
		if (pfData[index] != null)
			return pfData[index];

		pfData[index] = new PathfindingData();

		// Add the tiles
		foreach (var tileManager in ships[index].GetComponentsInChildren<ShipTileManager>())
		{
			for (int i = 0; i < tileManager.rowCount; i++)
			{
				for (int j = 0; j < tileManager.columnCount; j++)
				{
					var t = tileManager.GetTile(i, j);
					pfData[index].AddNewWaypoint(t.waypoint, tileManager
						.GetCrossNeighbours(i, j)
						.Select(t2 => t2.waypoint)
						.ToList());
				}
			}
		}

		// Then add connections
		foreach (var link in ships[index].GetComponentsInChildren<PathfindingLink>())
		{
			pfData[index].AddConnection(link);
		}

		return pfData[index];
	}

	public void EndGame()
	{
	}

}
