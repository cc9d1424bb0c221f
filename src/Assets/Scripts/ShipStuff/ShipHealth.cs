/*
 * Keeps a ship's hit points and shows them on two sliders: a health bar that jumps to the new
 * value and a trailing bar that drains toward it, with a fill colour running from finalColor to
 * initialColor. ShipTakeDamage also pops the slider's scale and spawns breakage prefabs as health
 * crosses thresholds. When the first ship reaches zero it starts a sinking sequence, which Update
 * plays out over maxTime seconds before asking for the victory scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipHealth : MonoBehaviour {
	public Color initialColor = new Color(154f / 255f, 255f / 255f, 0f / 255f, 1f);
	public Color finalColor = new Color(154f / 255f, 0f / 255f, 0f / 255f, 1f);

	public Button menu;
	public Slider slider;
	private Slider sliderForHealth;
	private Transform sliderTransform;
	public Image fill;
	private Vector3 initialScale;
	private bool scaling;

	private float time = -1f;
	public GameObject blackPanelForEnding;

	[SerializeField]
	private float hp = 100f;
	public float maxHealth = 100f;
	private float progressHealth = 1f;
	private float trailingProgress = 1f;
	public float speed = 2f;
	public float scalingSpeed = 2f;
	public Vector3 maxScale = new Vector3(2, 2, 2);

	public Color startColor = new Color(0, 0, 0, 0f);
	public Color finishColor = new Color(0, 0, 0, 1);

	public float maxTime = 5;


	[SerializeField]
	private List<GameObject> stages;
	private List<bool> states;
	private float step;
	private int lastStage;

	void Start() {
		sliderForHealth = slider.transform.Find("HealthShip").GetComponent<Slider>();
		hp = maxHealth;
		// Thresholds are half of an even split: 100 health and 3 stages give step 12.5, so stages
		// appear at 37.5, 25 and 12.5.
		step = maxHealth / (stages.Count + 1);
		step = step / 2;
		lastStage = 0;
		sliderTransform = slider.transform;
		initialScale = sliderTransform.localScale;
	}

	void Update() {
		time -= Time.deltaTime;

		if (time > 0) {
			// Dividing by time + 1 makes the tilt and the sinking speed up as time runs down
			// toward zero.
			transform.Rotate(new Vector3(0.3f / (time + 1f), 0f, 0f));
			transform.position += new Vector3(0f, -0.15f / (time + 1), 0.015f / (time + 1));
		}
		// Only the ship whose idShip isn't winTeam - 1 fades its panel, from startColor at time =
		// maxTime to finishColor at time 0.
		if(!InGameManager.Instance.noSink && GameManager.Instance.winTeam - 1 != GetComponent<FloatShip>().idShip)
			blackPanelForEnding.GetComponent<Image>().color = Color.Lerp(finishColor, startColor, time / maxTime);

		// time falls every frame, so this window is crossed only once, just after the sinking
		// countdown ends.
		if (time <= 0 && time > -1) {
			GameManager.Instance.nextGS = GameManager.GameState.victoryscene;
		}

	

		ChangeColor();
		sliderForHealth.value = progressHealth;
		slider.value = trailingProgress;
		if (progressHealth < trailingProgress && progressHealth > 0) {
			trailingProgress -= Time.deltaTime * speed;
		}
		if (scaling) {
			sliderTransform.localScale = Vector3.Lerp(sliderTransform.localScale, maxScale, Time.deltaTime * scalingSpeed);
			if ((sliderTransform.localScale - maxScale).sqrMagnitude < 0.02f) {
				scaling = false;
			}
		} else if ((sliderTransform.localScale - initialScale).sqrMagnitude > 0.02f) {
			sliderTransform.localScale = Vector3.Lerp(sliderTransform.localScale, initialScale, Time.deltaTime * scalingSpeed);
		}
	}

	public void ShipTakeDamage(float amount) {
		hp -= amount;

		if (!TutorialManager.Instance.tutorial) {
			// A pop starts only when the slider is back at its rest scale.
			if ((sliderTransform.localScale - initialScale).sqrMagnitude < 0.02f) {
				scaling = true;
			}
		}

		// Starting at lastStage spawns each stage once, and one large hit can spawn several
		// stages.
		for (int i = lastStage; i < stages.Count; i++) {
			if (hp <= step * (stages.Count - i)) {
				GameObject breakage = Instantiate(
					stages[i],
					Vector3.zero,
					Quaternion.identity,
					transform);
				breakage.transform.localPosition = Vector3.zero;
				lastStage = i + 1;
			}
		}

		// Clearing noSink here lets only one ship start the sinking; damage to ShipA hands the win
		// to team 2.
		if (InGameManager.Instance.noSink && hp <= 0 && time < -1) {
			GameManager.Instance.isAbleToPause = false;
			if (transform.name == "ShipA") {
				InGameManager.Instance.noSink = false;
				GameManager.Instance.winTeam = 2;
			} else {
				InGameManager.Instance.noSink = false;
				GameManager.Instance.winTeam = 1;
			}

			SoundManager.Instance.PlaySoundAtPoint("ShipDestruct" + UnityEngine.Random.Range(0, 4), transform.position, 1f);
			GetComponent<FloatShip>().enabled = false;
			GameObject.Find("Canvas").GetComponent<Canvas>().enabled = false;
			time = maxTime;


			fill.color = new Color(0, 0, 0, 0);
			trailingProgress = 0;
			slider.value = 0;

			// Players parented to the sinking ship are destroyed with it.
			for (int i = 0; i < 4; i++) {
				if (InGameManager.Instance.players[i] != null) {
					if (InGameManager.Instance.players[i].transform.IsChildOf(transform)) {
						Destroy(InGameManager.Instance.players[i].gameObject);
					}
				}
			}
		}

		progressHealth = hp / maxHealth;
	}

	public void AddDamageScore(float amount) {
		// Damage is credited to the opposing team at ten points per unit, so damage to ShipA goes
		// to teamScore[1].
		if (name == "ShipA") {
			GameManager.Instance.teamScore[1][(int)GameManager.ScoreType.damage] += amount * 10;
		} else
			GameManager.Instance.teamScore[0][(int)GameManager.ScoreType.damage] += amount * 10;
	}

	private void ChangeColor() {
		fill.color = Color.Lerp(finalColor, initialColor, progressHealth);
	}

	public float GetHealth() {
		return hp;
	}
}
