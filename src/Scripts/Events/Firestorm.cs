/*
 * Runs a timed bombardment event that drops projectiles on random tiles of both ships every few
 * seconds while it is active. It also spawns a dragons object, tints the water and ramps the
 * camera's vignette and chromatic aberration up. Start caches both ships' tile managers, and Awake
 * clones the camera's post-processing profile and keeps its original intensities. StartEvent
 * launches RainFireBaby, and StopEvent clears the flags that end its loop, after which the
 * coroutine removes the dragons and restores the effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

public class Firestorm : RandomEvent
{
    [SerializeField]
    DeliverableItem ammo;
    int fireRate;
    ShipTileManager tileManagerA;
    ShipTileManager tileManagerB;
    List<ShipTile> availableTilesA, availableTilesB;
    [SerializeField]
    int minFireRate = 1;
    [SerializeField]
    int maxFireRate = 1;
    [SerializeField]
    float timeBetweenShots = 5.0f;
    [SerializeField]
    float spawnHeight = 10.0f;

    private SoundManager soundManager;

    [SerializeField]
    GameObject dragons;

    void Start()
    {
        // Ship index 0 becomes side A and index 1 side B; both managers are read when each volley
        // picks its targets.
        tileManagerA = InGameManager.Instance.shipsTileManager[0].GetComponent<ShipTileManager>();
        tileManagerB = InGameManager.Instance.shipsTileManager[1].GetComponent<ShipTileManager>();
        soundManager = SoundManager.Instance;
    }

    ShipTile GetRandomTile(List<ShipTile> availableTiles)
    {
        // Integer Random.Range excludes its upper bound, so the index is valid for any non-empty
        // list; callers check Count first.
        int index = Random.Range(0, availableTiles.Count);
        return availableTiles[index];
    }

    /// <summary>
    /// Holds the enumerator of the current run; null means no run is active, which makes repeated
    /// StartEvent calls do nothing.
    /// </summary>
    System.Collections.IEnumerator rain = null;
    public override void StartEvent()
    {
        if (rain == null)
        {
            eventActive = true;
            rain = RainFireBaby();
            // The coroutine that runs is a separate enumerator from the stored one; the stored
            // reference serves as an identity token that RainFireBaby captures at its start.
            StartCoroutine(RainFireBaby());
        }
    }

    public override void StopEvent()
    {
        if (rain != null)
        {
            eventActive = false;
            // Clearing rain and eventActive ends the loop at its next check, after the current
            // wait of up to timeBetweenShots seconds; cleanup then runs inside RainFireBaby.
            rain = null;
            StopCoroutine(RainFireBaby());
        }
    }

    public bool ActivatePostWithError = true;
    public bool ActivatePostPersistent;
    PostProcessingProfile postProcessingProfile;

    private float originalVignette;
    private float originalAberation;

    public float vignetteIntensity=.1f;
    public float aberationIntensity = .75f;

    void Awake()
    {
        // The profile is cloned so that ramping the intensities does not edit the shared profile
        // asset, and the originals are read from the uncloned profile for the later restore.
        postProcessingProfile = Instantiate(Camera.main.GetComponent<PostProcessingBehaviour>().profile);
        originalAberation = Camera.main.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration.settings.intensity;
        originalVignette = Camera.main.GetComponent<PostProcessingBehaviour>().profile.vignette.settings.intensity;
    }

    System.Collections.IEnumerator PostProcessError()
    {
        // 1000 steps at 0.015 s take at least 15 seconds and add vignetteIntensity and
        // aberationIntensity in total, e.g. 0.1 / 1000 = 0.0001 vignette per step.
        int sampling = 1000;
        float rate = .015f;

        var vignette = postProcessingProfile.vignette.settings;
        var chromaticAberation = postProcessingProfile.chromaticAberration.settings;

        // The ramp stops early once the event ends.
        for (int i = 0; i < sampling && eventActive; i++)
        {

            vignette.intensity += vignetteIntensity / sampling;
            
            chromaticAberation.intensity += aberationIntensity / sampling;
            postProcessingProfile.chromaticAberration.settings = chromaticAberation;
            postProcessingProfile.vignette.settings = vignette;
            // This variant switches the camera onto the cloned profile.
            Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcessingProfile;

            yield return new WaitForSeconds(rate);
        }
    }

    System.Collections.IEnumerator PostProcessPersistent()
    {
        int sampling = 1000;
        float rate = .015f;

        var vignette = postProcessingProfile.vignette.settings;
        var chromaticAberation = postProcessingProfile.chromaticAberration.settings;

        for (int i = 0; i < sampling && eventActive; i++)
        {

            vignette.intensity += vignetteIntensity / sampling;

            chromaticAberation.intensity += aberationIntensity / sampling;
            postProcessingProfile.chromaticAberration.settings = chromaticAberation;
            postProcessingProfile.vignette.settings = vignette;
            // This variant copies the settings into the profile the camera already uses instead of
            // switching it.
            Camera.main.GetComponent<PostProcessingBehaviour>().profile.vignette.settings = postProcessingProfile.vignette.settings;
            Camera.main.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration.settings = postProcessingProfile.chromaticAberration.settings;
            yield return new WaitForSeconds(rate);
        }
    }

    System.Collections.IEnumerator RainFireBaby()
    {
        // Captures the token set by StartEvent; if a later StartEvent stores a new token, this
        // loop sees the mismatch and ends even while eventActive is true again.
        System.Collections.IEnumerator run = rain;
        // ActivatePostWithError takes priority, and when both flags are false no camera ramp runs.
        if (ActivatePostWithError)
        {
            StartCoroutine(PostProcessError());
        }
        else if (ActivatePostPersistent)
        {
            StartCoroutine(PostProcessPersistent());
        }
        GameObject dragonsInstance =Instantiate (dragons);
        StartCoroutine(SetWaterColor());
        while (eventActive && rain == run)
        {

            // Adding one makes maxFireRate inclusive: min 1 and max 3 fire 1, 2 or 3 shots at each
            // ship per volley.
            int fireRate = Random.Range(minFireRate, maxFireRate + 1);
            for (int i = 0; i < fireRate; i++)
            {

                // The tile lists are fetched again for every shot, and a ship with no returned
                // tiles is skipped.
                availableTilesA = tileManagerA.GetAreaOfEffect(0, 0, false, AreaTypes.All);
                availableTilesB = tileManagerB.GetAreaOfEffect(0, 0, false, AreaTypes.All);

                if (availableTilesA.Count != 0)
                {
                    GameObject tileA = GetRandomTile(availableTilesA).gameObject;
                    // Projectiles spawn spawnHeight units straight above the chosen tile.
                    Deliver(tileA.transform.position + Vector3.up * spawnHeight, tileA.transform);
                    Debug.Log("Shot ship A");
                }
                if (availableTilesB.Count != 0)
                {
                    GameObject tileB = GetRandomTile(availableTilesB).gameObject;
                    Deliver(tileB.transform.position + Vector3.up * spawnHeight, tileB.transform);
                    Debug.Log("Shot ship B");
                }
            }
            yield return new WaitForSeconds(timeBetweenShots);
        }
        // Cleanup runs only after the loop exits, so it comes after the last wait.
        DestroyObject(dragonsInstance);
        StartCoroutine(UnsetWaterColor());
        var vignette = postProcessingProfile.vignette.settings;
        var chromaticAberation = postProcessingProfile.chromaticAberration.settings;
        // The intensities go back to the values saved in Awake, both in the clone and in the
        // camera's current profile.
        vignette.intensity = originalVignette;
        chromaticAberation.intensity = originalAberation;
        postProcessingProfile.vignette.settings = vignette;
        postProcessingProfile.chromaticAberration.settings = chromaticAberation;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.vignette.settings = vignette;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration.settings = chromaticAberation;
    }

    void Deliver(Vector3 spawnPosition, Transform target)
    {
        Projectile projectile = Instantiate(ammo.projectile, spawnPosition, Quaternion.identity);
        // Each projectile carries the deliverable's effect and targets the chosen tile.
        projectile.SetEffect(ammo.effect);
        projectile.SetTarget(target.gameObject);
    }
}
