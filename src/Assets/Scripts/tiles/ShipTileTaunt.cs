/*
 * A bomb-like tile that starts a looping fuse sound and counts down from theFinalCountDown
 * seconds, shown on a radial bar. When the count passes zero, it plays an explosion, damages and
 * scores the ship's root ShipHealth by surpriseDamage, and spawns particles. It then repairs
 * itself through ShipTileBroken and respawns players standing within tileLength. OnDestroy stops
 * the fuse and deletes the bar.
 */
using UnityEngine;

public class ShipTileTaunt : ShipTile
{
    [Header("Taunt generated effect")]
    [SerializeField]
    private Effect tauntEffect;
    private EffectHandler tauntHandler;

    [SerializeField]
    private bool oldTaunt = false;

    [SerializeField]
    float theFinalCountDown = 20;

    [SerializeField]
    float surpriseDamage = 200;

    private ProgressRadialBar countdownBar;
    private SoundManager soundManager;
    private AudioSource audioSourceFuse;
    private AudioSource audioSourceBoom;
    private float remainingTime;

    protected override void Start()
    {
        base.Start();

        soundManager = SoundManager.Instance;
        audioSourceFuse = soundManager.PlaySoundAtGameObject("Fuse", gameObject, true);
        // The same oldTaunt flag guards RemoveEffect in OnDestroy, so tauntHandler is used only
        // when it was set here.
        if (oldTaunt)
        {
            tauntHandler = EffectHandlerFactory.Instance.GetHandler(tauntEffect, gameObject);
            tauntHandler.ApplyEffect();
        }
        countdownBar = GetComponent<ProgressRadialBar>();
        if (!countdownBar)
        {
            Debug.Log("Missing RadialBar");
        }
        remainingTime = theFinalCountDown;
    }

    private void OnDestroy()
    {
        if (soundManager)
        {
            soundManager.StopSoundAtAudioSource(audioSourceFuse, 0.0f);
        }
        countdownBar.DeleteSlider();
        if (oldTaunt)
        {
            tauntHandler.RemoveEffect();
        }
    }

    private void Update()
    {
        // The check runs before the decrement, so the explosion fires on the frame after
        // remainingTime has dropped below zero.
        if (remainingTime < 0f)
        {
            soundManager.PlaySoundAtPoint("Bomb", transform.position, 1.0f);
            ShipHealth sh = transform.root.GetComponent<ShipHealth>();
            sh.ShipTakeDamage(surpriseDamage);
            sh.AddDamageScore(surpriseDamage);
            ParticleSystemManager.GetInstance().MakeParticles(ParticleType.explosion, transform, 5);

            GetComponent<ShipTileBroken>().RepairSelf();

            // The layer mask limits the sphere of radius tileLength to colliders on the Player
            // layer.
            Collider[] overlaps = Physics.OverlapSphere(transform.position, tileLength, LayerMask.GetMask("Player"));

            foreach (Collider col in overlaps)
            {
                PlayerController player = col.gameObject.GetComponent<PlayerController>();
                if (player != null)
                {
                    Debug.Log("found a player");
                    player.FindTheOtherPlayerAndChange();
                    // The 1-based playerNumber is turned into the zero-based index that
                    // SpawnPlayer receives.
                    SpawnCharacters.Instance.SpawnPlayer(player.playerNumber - 1, true, 5f);
                }
            }
        }
        remainingTime -= Time.deltaTime;
        // The bar gets the raw seconds and a fraction: with 20 total and 5 left it shows 0.25.
        countdownBar.SetSliderValue(remainingTime, remainingTime / theFinalCountDown);
    }
}
