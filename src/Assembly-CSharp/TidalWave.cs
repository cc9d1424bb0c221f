/*
 * Runs the tidal wave event, whose waves move and act through WaveController. During the warning
 * phase it sends littleWavesNumber harmless small waves spread evenly over WarningTime and places
 * green and red safe zone markers at two spots. StartEvent then sends one real wave from the left
 * spawn when the left ship's health is at least the right ship's, otherwise from the right. The
 * real wave hides the safe zones once it passes its end point. StopEvent, called by the real wave
 * when its lifetime runs out, destroys any waves still present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TidalWave : RandomEvent
{
    [Header("Variables for the main wave.")] [SerializeField]
    private GameObject wavePrefab;

    [SerializeField] private Transform leftSpawn;
    [SerializeField] private Transform rightSpawn;
    [Header("General variables.")]
    [SerializeField] private float lifeTime = 50;
    [SerializeField] private float bigWaveSpeed = 10;

    /// <summary>
    /// Passed to every wave and on to SpawnPlayer when a real wave hits a player.
    /// </summary>
    [SerializeField] private float playerRespawnTime = 7;
    [SerializeField] private int littleWavesNumber = 2;

    [Header("Variables for the little waves.")] [SerializeField]
    private GameObject littleWavePrefab;

    [SerializeField] private Transform littleLeftSpawn;
    [SerializeField] private Transform littleRightSpawn;
    [SerializeField] private float littleWaveSpeed = 10;

    [Header("Safe zones")] [SerializeField]
    private GameObject safeZoneGreenPrefab;

    [SerializeField] private GameObject safeZoneRedDownPrefab;
    [SerializeField] private GameObject safeZoneRedUpPrefab;
    [SerializeField] private Transform safeZonePlaceA;
    [SerializeField] private Transform safeZonePlaceB;

    private GameObject wave;
    private ShipHealth leftShip;
    private ShipHealth rightShip;
    private GameObject safeZoneGreenA;
    private GameObject safeZoneGreenB;
    private GameObject safeZoneRedUpA;
    private GameObject safeZoneRedUpB;
    private GameObject safeZoneRedDownA;
    private GameObject safeZoneRedDownB;
    /// <summary>
    /// One slot per small wave, so StopEvent can destroy those still alive.
    /// </summary>
    private GameObject[] littleWaves;

    /// <summary>
    /// Gap between small waves; for example, WarningTime 10 and 2 waves give 5 seconds.
    /// </summary>
    private float timeBetweenLittleWaves;
    
    //Sound variables
    private SoundManager soundManager;

    // Use this for initialization
    void Start()
    {
        // Ship 0 is compared as the left ship and ship 1 as the right one when picking the wave
        // side.
        leftShip = InGameManager.Instance.GetShip(0).GetComponent<ShipHealth>();
        rightShip = InGameManager.Instance.GetShip(1).GetComponent<ShipHealth>();
        littleWaves = new GameObject[littleWavesNumber];
        timeBetweenLittleWaves = WarningTime / littleWavesNumber;
        this.soundManager = SoundManager.Instance;
    }

    void Update()
    {
        // The W key starts the main wave directly, with no warning phase, small waves or safe
        // zones.
        if (Input.GetKeyDown(KeyCode.W))
        {
            StartEvent();
        }
    }


    public override void StartEvent()
    {
        // Ties go to the left side. A wave from the left gets a positive speed and a mirrored x
        // scale; one from the right keeps its scale and moves with a negative speed.
        if (leftShip.GetHealth() >= rightShip.GetHealth())
        {
            wave = Instantiate(wavePrefab, leftSpawn.position, Quaternion.identity);
            // Passing false marks this wave as real, so its collisions take effect.
            wave.GetComponent<WaveController>().SetParameters(false, bigWaveSpeed, lifeTime, playerRespawnTime);
            wave.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            wave = Instantiate(wavePrefab, rightSpawn.position, Quaternion.identity);
            wave.GetComponent<WaveController>().SetParameters(false, bigWaveSpeed * -1, lifeTime, playerRespawnTime);
        }

        soundManager.PlaySoundAtGameObject("TidalWave",this.gameObject,false);
    }

    public override void StopEvent()
    {
        if (wave != null)
        {
            Destroy(wave.gameObject);
        }

        // Small waves that are already destroyed compare equal to null and are skipped.
        for (int i = 0; i < littleWavesNumber; i++)
        {
            if (littleWaves[i] != null)
            {
                Destroy(littleWaves[i].gameObject);
            }
        }
    }

    public override void DoStuffInWarning()
    {
        base.DoStuffInWarning();
        // Small waves and safe zones appear together when the warning begins, after the base
        // warning behaviour.
        StartCoroutine(SpawnLittleWaves());
        ShowSafeZones();
    }

    IEnumerator SpawnLittleWaves()
    {
        for (int i = 0; i < littleWavesNumber; i++)
        {
            // The side is checked again for each small wave, so a health change during the warning
            // can switch sides. Passing true makes each small wave ignore collisions and end
            // points.
            if (leftShip.GetHealth() >= rightShip.GetHealth())
            {
                littleWaves[i] = Instantiate(littleWavePrefab, littleLeftSpawn.position, Quaternion.identity);
                littleWaves[i].GetComponent<WaveController>().SetParameters(true, littleWaveSpeed, lifeTime, playerRespawnTime);
                littleWaves[i].transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            }
            else
            {
                littleWaves[i] = Instantiate(littleWavePrefab, littleRightSpawn.position, Quaternion.identity);
                littleWaves[i].GetComponent<WaveController>().SetParameters(true, littleWaveSpeed * -1, lifeTime, playerRespawnTime);
            }

            yield return new WaitForSeconds(timeBetweenLittleWaves);
        }
    }

    private void ShowSafeZones()
    {
        // Each marker is parented under its place transform. A second call overwrites these
        // fields, so HideSafeZones only reaches the latest set.
        safeZoneGreenA = Instantiate(safeZoneGreenPrefab, safeZonePlaceA);
        safeZoneGreenB = Instantiate(safeZoneGreenPrefab, safeZonePlaceB);
        safeZoneRedDownA = Instantiate(safeZoneRedDownPrefab, safeZonePlaceA);
        safeZoneRedDownB = Instantiate(safeZoneRedDownPrefab, safeZonePlaceB);
        safeZoneRedUpA = Instantiate(safeZoneRedUpPrefab, safeZonePlaceA);
        safeZoneRedUpB = Instantiate(safeZoneRedUpPrefab, safeZonePlaceB);
    }

    /// <summary>
    /// Called by the real wave once it passes its end point.
    /// </summary>
    public void HideSafeZones()
    {
        Destroy(safeZoneGreenA);
        Destroy(safeZoneGreenB);
        Destroy(safeZoneRedUpA);
        Destroy(safeZoneRedUpB);
        Destroy(safeZoneRedDownA);
        Destroy(safeZoneRedDownB);
    }


}
