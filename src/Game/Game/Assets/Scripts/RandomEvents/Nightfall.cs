/*
 * Runs a timed night sequence on the scene lighting. StartEvent saves the current ambient, sun,
 * fog, lamp, reflection probe and player-light values, spawns cloud copies and starts the sunset
 * animations. WaitForClouds then hands off to NightFall, which fades everything toward night,
 * plays a run of thunder flashes, sets a fire on one ship's tile at set intervals, and fades back.
 * The values saved in StartEvent are the shared state that both NightFall and StopEvent restore
 * from, so StartEvent must run first. StopEvent halts both coroutines by name and snaps everything
 * back at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Nightfall : RandomEvent 
{
	#region Editor variables
	/// <summary>
	/// Seconds for both the fade in and the fade out. Every fade rate divides by this value, so it
	/// must be above zero.
	/// </summary>
	[SerializeField] public float	nightfallTime = 5;
	/// <summary>
	/// Total wait spread across all the flashes, plus one extra trailing wait of peakDuration /
	/// numberOfLightnings.
	/// </summary>
	[SerializeField] public float   peakDuration = 10;

	public bool						addFog = true;
	public Light					sun;
	public GameObject				ingredientsPanel;
	#endregion

	#region Private variables
	private float					initialAmbientIntensity;
	private float					initialSunlightIntensity;
	private float 					initialFogDensity;
	private Light[]					playerLights;
	private float[]					playerLightValues;
	#endregion

    public GameObject cloudsLeft;
    public GameObject cloudsRight;
    private GameObject cloudL;
    private GameObject cloudR;

    public GameObject reflectionProbe;
    public float nightIntensity;
    private float defaultIntensity;

    public GameObject[] lamps;
    public float nightLampsIntensity;
    private float defaultLampsIntensity;
    public float nightLampRange;
    private float defaultLampRange;


    /// <summary>
    /// Every (numberOfLightsBetweenLightnings + 1)th flash is a real strike. With values 3 and 2
    /// there are 9 flashes, and strikes land at i = 0, 3 and 6.
    /// </summary>
    public int numberOfLightnings;

    public GameObject particles;
    private ParticleSystemManager particleSystemManager;

    public GameObject lightningLightPrefab;
    private GameObject lightningLight;
    public float lightningLightIntensity;
    public float lightningLightDuration;
    private float defaultLightningLightIntensity;

    /// <summary>
    /// Thunder-only flashes between strikes. If this is zero, the strike test remainder is always
    /// 0, so no flash strikes.
    /// </summary>
    public int numberOfLightsBetweenLightnings;

    public float intensityOfShirt;


    private void Awake()
    {
        particleSystemManager = particles.GetComponent<ParticleSystemManager>();
    }

    private void Start()
    {
        eventActive = false;
    }

    #region Public methods
    public override void StartEvent()
	{
		if (eventActive)
			return;
		eventActive = true;
        // A fresh lightning light is made on each start and destroyed when the event ends.
        lightningLight = GameObject.Instantiate(lightningLightPrefab);
		// Only lamps[0] is sampled, so lamps must be non-empty, and every lamp is later reset to
		// the first lamp's values.
		defaultLampsIntensity = lamps[0].transform.Find("Point light - Night").GetComponent<Light>().intensity;
		defaultLampRange = lamps[0].transform.Find("Point light - Night").GetComponent<Light>().range;
		defaultIntensity = reflectionProbe.GetComponent<ReflectionProbe>().intensity;
		defaultLightningLightIntensity = lightningLight.GetComponent<Light>().intensity;
		initialAmbientIntensity = RenderSettings.ambientIntensity;
		initialSunlightIntensity = sun.intensity;
		initialFogDensity = RenderSettings.fogDensity;
		// One light per player, found among the player's children. The entries line up by index
		// with InGameManager.Instance.players.
		playerLights = InGameManager.Instance.players.Select(p => p.GetComponentInChildren<Light>()).ToArray();
		if (playerLights == null)
			Debug.Log ("No players lights found!");

		// These saved intensities are the fade-in targets and the values restored when the event
		// ends.
		playerLightValues = playerLights.Select (l => l.intensity).ToArray ();

		// Copies are spawned at the template positions so the templates stay untouched. The copies
		// are destroyed at the end.
		cloudL = Instantiate(cloudsLeft, cloudsLeft.transform.position, Quaternion.identity);
		cloudR = Instantiate(cloudsRight, cloudsRight.transform.position, Quaternion.identity);
		cloudL.GetComponent<Animator>().SetBool("StartCloudLeft", true);
		cloudR.GetComponent<Animator>().SetBool("StartCloudRight", true);
		sun.GetComponent<Animator>().SetBool("Sunset", true);

		// The coroutine is started by name so StopEvent can stop it by the same string.
		StartCoroutine ("WaitForClouds");
	}

	public override void StopEvent()
	{
		eventActive = false;
		Debug.Log ("StopEvent: Force Stopping Event!");
		// Both coroutines are stopped, because WaitForClouds may already have handed off to
		// NightFall.
		StopCoroutine("WaitForClouds");
		StopCoroutine("NightFall");
		GameManager.Instance.nightEventOn = false;
		Destroy(cloudL);
		Destroy(cloudR);
		Destroy(lightningLight);
		sun.GetComponent<Animator>().SetBool("Sunset", false);
		reflectionProbe.GetComponent<ReflectionProbe>().intensity = defaultIntensity;
		for (int i = 0; i < lamps.Length; i++)
		{
			Light nightLight = lamps[i].transform.Find("Point light - Night").GetComponent<Light>();
			nightLight.intensity = defaultLampsIntensity;
			nightLight.range = defaultLampRange;
			nightLight.gameObject.SetActive(false);
		}
		RenderSettings.ambientIntensity = initialAmbientIntensity;
		sun.intensity = initialSunlightIntensity;
		// Player lights get their saved intensity back but are switched off; they are lit only
		// during the night.
		for(int i=0; i<playerLights.Length; i++)
		{
			if (playerLights[i] != null)
			{
				playerLights[i].intensity = playerLightValues[i];
				playerLights[i].enabled = false;
			}
		}
		RenderSettings.fogDensity = initialFogDensity;
		RenderSettings.fog = false;
		for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
		{
			if (InGameManager.Instance.players[i] != null)
				InGameManager.Instance.players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", GameManager.Instance.controllers[i].GetColor() * 0);
		}
	}
	#endregion

	#region Private methods
	IEnumerator WaitForClouds ()
	{
		// Lets the clouds and sunset animate first. With nightfallTime 5, the fade starts after 4
		// seconds.
		yield return new WaitForSeconds (nightfallTime - 1);
		StartCoroutine ("NightFall");
	}

	IEnumerator NightFall ()
	{
        GameManager.Instance.nightEventOn = true;
        float startTime = nightfallTime;
		// Rates are per second, so each value reaches its target in nightfallTime seconds. For
		// example, ambient 1.0 over 5 seconds gives 0.2 per second.
		float ambientDecayRate = RenderSettings.ambientIntensity / nightfallTime;
		float sunDecayRate = sun.intensity / nightfallTime;
        float fogDensityDecayRate = RenderSettings.fogDensity / nightfallTime;
		// This rate comes from the first player's light before it is zeroed below. All players and
		// the reflection probe share it.
		float playerLightDecayRate = playerLights [0].intensity / nightfallTime;

        // Signed gap between the night and default values, spread over nightfallTime.
        float lampsLightRangeDecayRate = (nightLampRange - defaultLampRange) / nightfallTime;

        float lampsLightIntensityDecayRate = (nightLampsIntensity - defaultLampsIntensity) / nightfallTime;

        // Per-flash rate. It is used ×4 below because each quarter of a flash must cover a full
        // swing.
        float lightningLightDecayRate = lightningLightIntensity / lightningLightDuration;

        float emissiveShirtRate = intensityOfShirt / nightfallTime;

        Light[] dayLights = new Light[lamps.Length];
        Light[] nightLights = new Light[lamps.Length];

        if (addFog) {
			RenderSettings.fog = addFog;
		}
		// Fog starts at zero and thickens up to initialFogDensity during the fade.
		RenderSettings.fogDensity = 0;
		// Player lights start dark and enabled, so they can fade up to their saved values.
		for (int i = 0; i < playerLights.Length; i++) {
			playerLights [i].intensity = 0;
			playerLights [i].enabled = true;
		}

        // Shirt glow factor. It rises from 0 to about 1 over the fade in and falls back during the
        // fade out.
        float emissiveAux = 0;

        for (int i = 0; i < lamps.Length; i++)
        {
            // Night lights are switched on here and turned off again only after the fade back.
            lamps[i].transform.Find("Point light - Night").gameObject.SetActive(true);
            dayLights[i] = lamps[i].transform.Find("Point light - Day").GetComponent<Light>();
            nightLights[i] = lamps[i].transform.Find("Point light - Night").GetComponent<Light>();
        }

        //while the first lap
        while (startTime > 0) {
			
			RenderSettings.ambientIntensity = Mathf.MoveTowards (RenderSettings.ambientIntensity, 0, ambientDecayRate * Time.deltaTime);
			RenderSettings.fogDensity = Mathf.MoveTowards (RenderSettings.fogDensity, initialFogDensity, fogDensityDecayRate * Time.deltaTime);
			sun.intensity = Mathf.MoveTowards (sun.intensity, 0, sunDecayRate * Time.deltaTime);
			for (int i = 0; i < playerLights.Length; i++) {
				if (playerLights [i] != null) {
					playerLights [i].intensity = Mathf.MoveTowards( playerLights [i].intensity, playerLightValues[i], playerLightDecayRate * Time.deltaTime );
				}
			}

            reflectionProbe.GetComponent<ReflectionProbe>().intensity = Mathf.MoveTowards(reflectionProbe.GetComponent<ReflectionProbe>().intensity, nightIntensity, playerLightDecayRate * Time.deltaTime);

            // The factor can pass 1 by one frame's step before it stops growing.
            if (emissiveAux <= 1)
            {
                emissiveAux += Time.deltaTime * 1 / nightfallTime;
            }

            for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
            {
                if (InGameManager.Instance.players[i] != null)
                {
                    InGameManager.Instance.players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].EnableKeyword("_EMISSION");
                    // Emission is the controller colour × fade factor × intensityOfShirt, so each
                    // shirt glows in its player's colour.
                    InGameManager.Instance.players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", GameManager.Instance.controllers[i].GetColor() * emissiveAux * intensityOfShirt);
                }
            }

            for (int i = 0; i < lamps.Length; i++)
            {
                nightLights[i].intensity = Mathf.MoveTowards(nightLights[i].intensity, nightLampsIntensity, lampsLightIntensityDecayRate * Time.deltaTime);
                nightLights[i].range = Mathf.MoveTowards(nightLights[i].range, nightLampRange, lampsLightRangeDecayRate * Time.deltaTime);
            }

            startTime -= Time.deltaTime;
			// A zero wait resumes on the next frame, so each pass advances by one Time.deltaTime.
			yield return new WaitForSeconds (0);
		}

        // Hides the ingredient-panel children tagged CannonPanel once the night reaches its peak.
        foreach (Transform child in ingredientsPanel.transform)
        {
            if (child.gameObject.tag == "CannonPanel")
            {
                child.gameObject.SetActive(false);
            }
        }

        lightningLight.SetActive(true);

        // Example: peakDuration 10 with 9 flashes waits about 1.11 seconds before each flash, on
        // top of the flash's own lightningLightDuration.
        for (int i = 0; i < numberOfLightnings * (numberOfLightsBetweenLightnings+1); i++)
        {
            yield return new WaitForSeconds(peakDuration / (numberOfLightnings * (numberOfLightsBetweenLightnings + 1)));
            if((i+1)%(numberOfLightsBetweenLightnings+1) - 1 == 0)
            {
                ShipTileManager tileManager;

                // The ship with higher health is struck, and ties go to ship 0.
                if (InGameManager.Instance.GetComponent<InGameManager>().ships[0].GetComponent<ShipHealth>().GetHealth() >= InGameManager.Instance.GetComponent<InGameManager>().ships[1].GetComponent<ShipHealth>().GetHealth())
                {
                    tileManager = InGameManager.Instance.shipsTileManager[0].GetComponent<ShipTileManager>();
                }
                else
                {
                    tileManager = InGameManager.Instance.shipsTileManager[1].GetComponent<ShipTileManager>();
                }

                List<ShipTile> tiles = tileManager.GetAreaOfEffect(0, 0, false, AreaTypes.All);
                // The integer Random.Range excludes its upper bound, so any index from 0 to
                // Count−1 can be picked.
                ShipTile randomTile = tiles[UnityEngine.Random.Range(0, tiles.Count)];
                // The tile is raised 15 units and tipped 90° on x before the strike particles are
                // made at its transform. Then it is refreshed as a fire tile.
                randomTile.transform.position += new Vector3(0, 15, 0);
                randomTile.transform.rotation = Quaternion.Euler(90, 0, 0);

                Debug.Log("Tile: " + randomTile);
                Debug.Log("Particle sistem manager: " + particleSystemManager);
                ParticleSystem strike = particleSystemManager.MakeParticles(ParticleType.lightningStrike, randomTile.transform, randomTile.transform.rotation, 2);
                Debug.Log("Particle sistem created: " + strike);
                tileManager.RefreshTile(randomTile.row, randomTile.column, Tiles.Fire);
                SoundManager.Instance.PlaySoundAtPoint("Thunder", lightningLight.transform.position, 1);
            }
            else
            {
                // Filler flashes play quieter thunder and strike nothing.
                SoundManager.Instance.PlaySoundAtPoint("Thunder", lightningLight.transform.position, 0.35f);
            }
            // startTime is reused as the per-flash countdown.
            startTime = lightningLightDuration;
            while (startTime > 0)
            {
                // Four quarters make the flicker: rise to full, dip to half, back to full, then
                // fall to the default. With a duration of 0.4, each quarter lasts 0.1 seconds.
                if (startTime > 3 * lightningLightDuration / 4)
                {
                    lightningLight.GetComponent<Light>().intensity = Mathf.MoveTowards(lightningLight.GetComponent<Light>().intensity, lightningLightIntensity, lightningLightDecayRate * 4 * Time.deltaTime);
                }
                else if(startTime > 2 * lightningLightDuration / 4)
                {
                    lightningLight.GetComponent<Light>().intensity = Mathf.MoveTowards(lightningLight.GetComponent<Light>().intensity, lightningLightIntensity / 2, lightningLightDecayRate * 4 * Time.deltaTime);
                }
                else if (startTime > 1 * lightningLightDuration / 4)
                {
                    lightningLight.GetComponent<Light>().intensity = Mathf.MoveTowards(lightningLight.GetComponent<Light>().intensity, lightningLightIntensity, lightningLightDecayRate * 4 * Time.deltaTime);
                }
                else
                {
                    lightningLight.GetComponent<Light>().intensity = Mathf.MoveTowards(lightningLight.GetComponent<Light>().intensity, defaultLightningLightIntensity, lightningLightDecayRate * 4 * Time.deltaTime);
                }
                startTime -= Time.deltaTime;
                yield return new WaitForSeconds(0);
            }
        }

        yield return new WaitForSeconds(peakDuration / numberOfLightnings);
        lightningLight.SetActive(false);
        // The flags are cleared before the fade back, so StartEvent can begin again while this
        // coroutine is still restoring the scene.
        eventActive = false;
        GameManager.Instance.nightEventOn = false;
        Destroy(cloudL);
        Destroy(cloudR);
        Destroy(lightningLight);
        startTime = nightfallTime;
        sun.GetComponent<Animator>().SetBool("Sunset", false);

        //while to go back to the first state
        while (startTime > 0) {
			RenderSettings.ambientIntensity = Mathf.MoveTowards (RenderSettings.ambientIntensity, initialAmbientIntensity, ambientDecayRate * Time.deltaTime);
			RenderSettings.fogDensity = Mathf.MoveTowards (RenderSettings.fogDensity, 0, fogDensityDecayRate * Time.deltaTime);
			sun.intensity = Mathf.MoveTowards (sun.intensity, initialSunlightIntensity, sunDecayRate * Time.deltaTime);
			for (int i = 0; i < playerLights.Length; i++) {
				if (playerLights [i] != null) {
					playerLights [i].intensity = Mathf.MoveTowards( playerLights [i].intensity, 0, playerLightDecayRate * Time.deltaTime );
				}
			}

			reflectionProbe.GetComponent<ReflectionProbe>().intensity = Mathf.MoveTowards(reflectionProbe.GetComponent<ReflectionProbe>().intensity, defaultIntensity, playerLightDecayRate * Time.deltaTime);

			// Once the factor drops below zero it is clamped to 0, so shirts end up black.
			if (emissiveAux >= 0)
			{
				emissiveAux -= Time.deltaTime * 1 / nightfallTime;
			}
			else
			{
				emissiveAux = 0;
			}

			for (int i = 0; i < GameManager.Instance.numberOfPlayers; i++)
			{
				if (InGameManager.Instance.players[i] != null)
				{
					InGameManager.Instance.players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].EnableKeyword("_EMISSION");
					InGameManager.Instance.players[i].transform.Find("pirate").GetComponent<Renderer>().materials[0].SetColor("_EmissionColor", GameManager.Instance.controllers[i].GetColor() * emissiveAux * intensityOfShirt);
				}
			}

			for (int i = 0; i < lamps.Length; i++)
			{
				nightLights[i].intensity = Mathf.MoveTowards(nightLights[i].intensity, defaultLampsIntensity, lampsLightIntensityDecayRate * Time.deltaTime);
				nightLights[i].GetComponentInChildren<Light>().range = Mathf.MoveTowards(nightLights[i].range, defaultLampRange, lampsLightRangeDecayRate * Time.deltaTime);
			}


			startTime-=Time.deltaTime;
			yield return new WaitForSeconds (0);
		}

		// Night lights are turned off only after their fade back finishes.
		for (int i = 0; i < lamps.Length; i++) {
			lamps[i].transform.Find("Point light - Night").gameObject.SetActive(false);
		}

		for (int i = 0; i < playerLights.Length; i++) {
			if (playerLights [i] != null) {
				playerLights [i].intensity = playerLightValues[i];
				playerLights [i].enabled = false;
			}
		}

		// Fog values are set exactly at the end to remove any drift left by the stepwise fade.
		RenderSettings.fogDensity = initialFogDensity;
		RenderSettings.fog = false;

    }

    private void Update()
		{
            #region Testing

			// Pressing M starts the event by hand.
			if (Input.GetKeyDown (KeyCode.M)) {
				StartEvent ();
			}

        #endregion
    }

	#endregion
}
