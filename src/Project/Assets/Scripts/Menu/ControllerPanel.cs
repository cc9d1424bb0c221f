/*
 * Moves one player's controller icon between left, center and right slots and shows the matching
 * arrows, A prompt or ready image. SetUI maps a side code to a slot and UI, SetTarget starts a new
 * slide, and Update advances that slide each frame through the shared start, target and timer
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerPanel : MonoBehaviour
{
	[SerializeField] GameObject leftSpot;
	[SerializeField] GameObject centerSpot;
	[SerializeField] GameObject rightSpot;
	[SerializeField] GameObject controllerImage;
	[SerializeField] GameObject AImage;
	[SerializeField] GameObject readyImage;
	[SerializeField] GameObject leftArraw;
	[SerializeField] GameObject rightArraw;

	/// <summary>
	/// Start sets both ends of the slide to this panel's own position, so the icon sits there until
	/// SetUI gives a target.
	/// </summary>
	Vector3 startPosition;
	Vector3 targetPosition;
	float currentTime;
	float transitionTime;

	private void Start()
	{
		currentTime = 0.0f;
		startPosition = targetPosition = transform.position;
	}

	private void Update()
	{
		currentTime += Time.deltaTime;
		// Lerp clamps the fraction at 1, so the icon rests on the target once the time has passed;
		// with a time of 0.5, after 0.25 seconds it is halfway.
		controllerImage.transform.position = Vector3.Lerp(startPosition, targetPosition, currentTime / transitionTime);
	}

	/// <summary>
	/// Side 1 or 2 uses the left or right slot and hides the arrow on that side, and locked swaps
	/// the A prompt for the ready image and hides both arrows. Side 0 is the center, and any other
	/// value only recolors the icon.
	/// </summary>
	public void SetUI(int side, Color color, bool locked, float timeBetweenChanges)
	{
        if(side == 1)
		{
			leftArraw.SetActive(false);
			// Restarts the slide only when the slot changes, so repeated calls for the same side
			// don't reset the timer.
			if (targetPosition != leftSpot.transform.position)
			{
				SetTarget(leftSpot.transform.position, timeBetweenChanges);
			}
			if (!locked)
			{
				AImage.SetActive(true);
				readyImage.SetActive(false);
				rightArraw.SetActive(true);
			}
			else
			{
				readyImage.SetActive(true);
				AImage.SetActive(false);
                DisableArraw();
            }
		}
		else if(side == 2)
		{
            rightArraw.SetActive(false);
			if (targetPosition != rightSpot.transform.position)
			{
				SetTarget(rightSpot.transform.position, timeBetweenChanges);
			}
			if (!locked)
			{
				AImage.SetActive(true);
				readyImage.SetActive(false);
				leftArraw.SetActive(true);
			}
			else
			{
				readyImage.SetActive(true);
				AImage.SetActive(false);
                DisableArraw();
            }
		}
		else if(side == 0)
		{
			leftArraw.SetActive(true);
			rightArraw.SetActive(true);
			if (targetPosition != centerSpot.transform.position)
			{
				SetTarget(centerSpot.transform.position, timeBetweenChanges);
			}
			AImage.SetActive(false);
			readyImage.SetActive(false);
		}
		controllerImage.GetComponent<Image>().color = color;
	}

	void SetTarget(Vector3 target, float time)
	{
		currentTime = 0.0f;
		transitionTime = time;
		// The slide starts from the previous target, not from where the icon is drawn.
		startPosition = targetPosition;
		targetPosition = target;
	}

	public void DisableArraw()
	{
		leftArraw.SetActive(false);
		rightArraw.SetActive(false);
	}
}
