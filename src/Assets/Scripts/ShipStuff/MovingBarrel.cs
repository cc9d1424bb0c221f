/*
 * Rolls a barrel back and forth between pointA and pointB. After the firstMove countdown it waits
 * a random time between moves, counting only while it is still, and near the end of each wait it
 * blinks its material and sets the shaking flag as a warning. While rolling it knocks out players
 * it hits and, if barrelDestoyObjects is set, destroys Interactable objects.
 */
using UnityEngine;

public class MovingBarrel : MonoBehaviour
{
	public float speed = 0.01f;
	private bool isMoving;
	private float timeInterval = 5f;
	public float firstMove = 120f;
	float moveTime;

	[Range(0, 100)]
	public float warningTimePercent = 20;
	public float minTimeBetweenMoves = 5f;
	public float maxTimeBetweenMoves = 20f;
	public Color color = new Color(1f, 0.5f, 0.4f);
	public float colorBlinkingSpeed = 5;
	public bool colorEnabed = true;


	public Transform pointA;
	public Transform pointB;
	private Transform target;

	private SoundManager soundManager;
	private AudioSource audioSource;
    private AudioSource squish;
    private Color normalColor;
	private Material currentMaterial;

	public bool barrelDestoyObjects;

	public BoxCollider frontCollider;
	public BoxCollider backCollider;

	public GameObject realObject;

	public Effect knockoutEffect;
	public ParticleType playerParticleType;

	private Animator animator;

	void Start() {
		// A negative moveTime makes the barrel roll as soon as firstMove reaches zero; with target
		// at pointA the first ChangeTarget sends it to pointB.
		moveTime = -1f;
		target = pointA;
		isMoving = false;
		soundManager = SoundManager.Instance;
		currentMaterial = realObject.GetComponent<Renderer>().materials[0];
		normalColor = realObject.GetComponent<Renderer>().materials[0].color;
		animator = GetComponent<Animator>();
	}
	void Update()
	{
		if (firstMove > 0) {
			firstMove -= Time.deltaTime;
			if (colorEnabed) {
				HintBeforeMove(firstMove);
			}
		}
		else {
			if (!isMoving) {
				moveTime -= Time.deltaTime;
			}

			if (colorEnabed) {
				HintBeforeMove(moveTime);
			}
			// The next wait counts from arrival, since moveTime is frozen while the barrel moves.
			if (moveTime < 0) {
				currentMaterial.color = normalColor;
				audioSource = soundManager.PlaySoundAtGameObject("Rolling", gameObject, true);
                isMoving = true;
				ChangeTarget();
				timeInterval = Random.Range(minTimeBetweenMoves, maxTimeBetweenMoves);
				moveTime = timeInterval;
			}
		}
		Move();
		// Shaking is turned off whenever the material isn't showing the warning colour.
		if (animator && currentMaterial.color != color) {
			animator.SetBool("shaking", false);
		}
	}

	public void ChangeTarget() {
		// Only the collider on the side the barrel is rolling toward is enabled.
		if (target == pointB) {
			target = pointA;
			frontCollider.enabled = false;
			backCollider.enabled = true;
		}
		else {
			target = pointB;
			frontCollider.enabled = true;
			backCollider.enabled = false;
		}
	}

	public void Move() {
		if (isMoving)
		{
			// Arrival means a squared distance of 0.1 or less, about 0.32 units.
			if ((transform.position - target.position).sqrMagnitude > 0.1f)
			{
				transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);

				if (target == pointA) {
					realObject.transform.Rotate(new Vector3(0, -speed, 0));
				} else {
					realObject.transform.Rotate(new Vector3(0, speed, 0));
				}
			}
			else
			{
				isMoving = false;
				if (audioSource) {
					soundManager.StopSoundAtAudioSource(audioSource, 0);
				}
			}
		}
	}

	private void OnCollisionEnter(Collision collision) {
		var playerObj = collision.collider.gameObject;
		if (isMoving) {
			if (collision.collider.tag == "Player")
			{
				// Players already knocked out are skipped so the effect isn't applied again.
				if (!playerObj.GetComponent<PlayerController>().StatusEffects.Contains(PlayerStatus.Knockout))
				{
					EffectHandler h = EffectHandlerFactory.Instance.GetHandler(knockoutEffect, playerObj.gameObject);
					h.ApplyEffect();
				}
			}
			else if (collision.collider.tag == "Interactable" && barrelDestoyObjects)
			{
				Destroy(collision.collider.gameObject);
			}
		}
	}

	public void HintBeforeMove(float moveTime) {
		// Warns once the time left drops below warningTimePercent of the current interval: 20% of
		// 10 s is the last 2 s.
		if (moveTime < timeInterval * warningTimePercent / 100) {
			// Toggles when the truncated count of fixed steps left is a multiple of
			// colorBlinkingSpeed, e.g. 1 s / 0.02 = 50, and 50 % 5 is 0.
			if ((int)(moveTime / Time.fixedDeltaTime) % colorBlinkingSpeed == 0) {
				if (currentMaterial.color == color) {
					currentMaterial.color = normalColor;
				} else {
					currentMaterial.color = color;
				}
			}
			if (animator) {
				animator.SetBool("shaking", true);
			}
		}
	}
}
