/*
 * Holds the tutorial on/off flag on a static single instance, seeding it from the game state and
 * showing it on a UI toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
	// Info about the first run through and general knowledge
	public bool tutorial;
	public bool finalStage;

	public static TutorialManager Instance = null;
	public Toggle toggleTutorial;

	// Toggle the tutorial
	public void ToggleTurorial()
	{
		if(tutorial)
		{
			tutorial = false;
		}
		else
		{
			tutorial = true;
		}
	}

	private void OnEnable()
	{
		bool wasTutorial = tutorial;

		// Setting isOn raises the toggle's value-changed event, and a listener could change
		// tutorial, so the saved value is written back.
		if (toggleTutorial != null)
			toggleTutorial.isOn = tutorial;

		tutorial = wasTutorial;
	}

	// Make sure only one exists
	private void Awake()
	{
		if (Instance == null)
		{
			finalStage = false;
			if (GameManager.Instance.currentGS == GameManager.GameState.tutorialscene)
			{
				tutorial = true;
			}
			else
			{
				tutorial = false;
			}
			Instance = this;
		}
		else
		{
			// A newer instance inherits the flag and replaces the old component as Instance.
			tutorial = Instance.tutorial;
			Destroy(Instance);
			Instance = this;
		}
	}

	private void Update()
	{

	}
}
