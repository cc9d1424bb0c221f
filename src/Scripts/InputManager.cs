using UnityEngine;

public static class InputManager {
	// return -1 or 1 if this player moves left or right, a range from -1 to 1
	public static float HorizontalMovement(int playerNumber)
	{
		return Input.GetAxis("Horizontal_" + playerNumber);
	}
	// return -1 or 1 if this player moves forward or backwards, a range from -1 to 1
	public static float VerticalMovement(int playerNumber)
	{
		return Input.GetAxis("Vertical_" + playerNumber);
	}

	// returns true if this player wants to pick up loot
	public static bool PickUp(int playerNumber)
	{
		if(Input.GetButtonDown("PickUp_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// returns true if this player wants to interact (pound the cannons)
	public static bool Interact(int playerNumber)
	{
		if(Input.GetButtonDown("Interact_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// return true if this player wants to go back (from crawling)
	public static bool Back(int playerNumber)
	{
		if (Input.GetButtonDown("Back_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// return true if this player wants to pause or return to the main menu
	public static bool Pause(int playerNumber)
	{
		if (Input.GetButtonDown("Pause_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// return true if this player wants to show the furnace
	public static bool ShowFurnace(int playerNumber)
	{
		if (Input.GetButtonDown("ShowFurnace_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// return true if this player wants to show the crafting area
	public static bool ShowCrafting(int playerNumber)
	{
		if (Input.GetButtonDown("ShowCrafting_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	// return true if this player wants to change character
	public static bool ChangeCharacter(int playerNumber)
	{
		if (Input.GetButtonDown("ChangeCharacter_" + playerNumber))
		{
			return true;
		}
		return false;
	}

	public static bool ChangeCharacterDone(int playerNumber)
	{
		if (Input.GetButtonUp("ChangeCharacter_" + playerNumber))
		{
			return true;
		}
		return false;
	}
}
