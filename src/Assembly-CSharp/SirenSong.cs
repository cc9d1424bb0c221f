/*
 * Runs a timed siren event that charms at most one player per side and then makes them leap toward
 * a spawned siren. StartEvent chooses the players, a spawn point and one effect handler per
 * player, then starts DazedAndConfused. That coroutine plays the visuals, applies the effects,
 * spawns the siren and polls the handlers for wanderingTime. Players still charmed at the end jump
 * to the siren, and the siren is removed later. StopEvent cancels the coroutine and undoes effects
 * and visuals.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SirenSong : RandomEvent
{
    public GameObject sirenPrefab;

    public Transform[] spawnPoints;

    public float songTime = 15f;
    public Effect effect;

    [SerializeField] private float spawnDelay;
    [SerializeField] private ParticleType mermaidSpawnParticles = ParticleType.mermaid;
    [SerializeField] private List<PlayerStatus> ignoredStates;
    [SerializeField] private float wanderingTime = 5f;

    [SerializeField] private Vector3 vfxOffset;

    /// <summary>
    /// Trimmed inside the coroutine as each player's effect finishes early, so the jump loop only
    /// reaches players still charmed.
    /// </summary>
    List<PlayerController> charmedPlayers;
    List<EffectHandler> effects;
    GameObject siren;
    InGameManager manager;
    Transform spawnPoint;
    SoundManager soundManager;
    GameObject fog;
    ParticleSystem[] fogParticles;
    Coroutine dazedRoutine;

    private void Start()
    {
        charmedPlayers = new List<PlayerController>();
        manager = InGameManager.Instance;
        // Used until StartEvent picks an entry from spawnPoints.
        spawnPoint = transform;
        soundManager = SoundManager.Instance;
    }

    public override void StartEvent()
    {
        // Players are matched to GameManager.playerSide by list position, so both lists must share
        // the same order and playerSide needs at least as many entries.
        var players = manager.players.Select(p => p.GetComponent<PlayerController>()).ToList();
        var blueTeam = new List<PlayerController>();
        var redTeam = new List<PlayerController>();

        for (int i = 0; i < players.Count; ++i)
        {
            // Player is on blue side
            if (GameManager.Instance.playerSide[i] == 1)
            {
                blueTeam.Add(players[i]);
            }
            // Player is on red side
            else
            {
                redTeam.Add(players[i]);
            }
        }

        charmedPlayers.Clear();

        // Finds first player
        blueTeam = GetAvailablePlayers(blueTeam);
        // Integer Random.Range excludes its upper bound, so the index always falls within the
        // list.
        if (blueTeam.Any()) charmedPlayers.Add(blueTeam[Random.Range(0, blueTeam.Count)]);

        // Finds second player
        redTeam = GetAvailablePlayers(redTeam);
        if (redTeam.Any()) charmedPlayers.Add(redTeam[Random.Range(0, redTeam.Count)]);

        // Only logged; the event continues with no handlers, and the coroutine still spawns the
        // siren.
        if (!charmedPlayers.Any())
        {
            Debug.LogError("SirenEvent: No players found!");
        }

        // spawnPoints needs at least one entry for this index to be valid.
        spawnPoint = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)];

        // Set effect duration
        effect.duration = songTime;

        // Get effect handlers
        effects = charmedPlayers.Select(player => EffectHandlerFactory.Instance.GetHandler(effect, player.gameObject)).ToList();


        dazedRoutine = StartCoroutine(DazedAndConfused());
    }

    public override void StopEvent()
    {
        if (dazedRoutine != null)
        {
            StopCoroutine(dazedRoutine);
        }

        // Remove effects
        foreach (var effect in effects)
        {
            effect.RemoveEffect();
        }

        DespawnSirenVFX();

        if (siren != null)
        {
            Destroy(siren);
        }
    }

    private IEnumerator DazedAndConfused()
    {
        SpawnSirenVFX();

        // The visuals start before this delay, so the water and particles appear before the
        // players are affected and the siren appears.
        yield return new WaitForSeconds(spawnDelay);

        // Effect players
        foreach (var effect in effects)
        {
            effect.ApplyEffect();
        }

        siren = Instantiate(sirenPrefab, spawnPoint.position, transform.rotation);
        siren.transform.parent = spawnPoint;

        var remainingTime = wanderingTime;

        // Polled every frame for wanderingTime seconds, five by default. With no handlers,
        // finished stays true and the event ends on the first pass.
        while (remainingTime > 0)
        {
            var finished = true;

            foreach (var effect in effects)
            {
                finished &= effect.IsFinished;

                if (effect.IsFinished)
                {
                    charmedPlayers.Remove(effect.Target.GetComponent<PlayerController>());
                }
            }

            // If every effect ended early, the event cleans up and stops without any jump.
            if (finished)
            {
                StopSirenSFX();
                DespawnSirenVFX();
                Destroy(siren);
                siren = null;
                yield break;
            }

            remainingTime -= Time.deltaTime;
            // A zero wait resumes on a later frame, which is why the remaining time is reduced by
            // deltaTime.
            yield return new WaitForSeconds(0);
        }

        // Make players jump
        foreach (var effect in effects)
        {
            if (!effect.IsFinished)
            {
                effect.RemoveEffect();
            }
        }

        // A player whose status matches ignoredStates is skipped and does not jump.
        foreach (var player in charmedPlayers)
        {
            if (player.CheckForStatus(ignoredStates))
            {
                continue;
            }

            // Turns player to wobble state
            player.StatusEffects.Add(PlayerStatus.Dead);

            // Enables jump to target
            var jumpToTargetBehaviour = player.GetComponent<JumpToTargetBehaviour>();
            jumpToTargetBehaviour.enabled = true;
            jumpToTargetBehaviour.Target = siren;
            jumpToTargetBehaviour.Jump();

        }

        // With the defaults this waits 15 - 5 = 10 seconds, so the siren stays for the rest of
        // songTime.
        yield return new WaitForSeconds(songTime - wanderingTime);

        DespawnSirenVFX();

        // The despawn particles get spawnDelay seconds before the sound reverts and the siren is
        // destroyed.
        yield return new WaitForSeconds(spawnDelay);

        StopSirenSFX();
        Destroy(siren);
        siren = null;
    }

    // DEBUG
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            StartEvent();
        }
    }

    private void SpawnSirenVFX()
    {
        // Each burst is parented to the spawn point and destroyed once its main duration has
        // passed.
        StartCoroutine(SetWaterColor());

        var particleSystem =
            ParticleSystemManager.GetInstance().MakeParticles(mermaidSpawnParticles, spawnPoint,
                vfxOffset, Quaternion.Euler(-90f, 0f, 0f));

        particleSystem.gameObject.transform.parent = spawnPoint;
        Destroy(particleSystem.gameObject, particleSystem.main.duration);
    }

    private void DespawnSirenVFX()
    {
        // The fog is looked up by its clone name, and emission is set to zero so particles already
        // emitted can finish.
        fog = GameObject.Find("Fog(Clone)");
        if (fog)
        {
            fogParticles = fog.GetComponentsInChildren<ParticleSystem>();
            foreach (var par in fogParticles)
            {
                par.emissionRate = 0f;
            }
        }

        // Despawning plays the same particle type as spawning.
        var particleSystem = ParticleSystemManager.GetInstance().MakeParticles(mermaidSpawnParticles, spawnPoint,
            vfxOffset, Quaternion.Euler(-90f, 0f, 0f));
        particleSystem.gameObject.transform.parent = spawnPoint;
        Destroy(particleSystem.gameObject, particleSystem.main.duration);

        StartCoroutine(UnsetWaterColor());
    }

    private void StopSirenSFX()
    {
        soundManager.RevertSwap();
    }

    /// <summary>
    /// Prefers team members without any ignored status and falls back to anyone not Dead. It can
    /// return an empty list.
    /// </summary>
    private List<PlayerController> GetAvailablePlayers(List<PlayerController> team)
    {
        var availablePlayers = team.FindAll(p => !p.CheckForStatus(ignoredStates)).ToList();

        if (!availablePlayers.Any())
        {
            availablePlayers = team.FindAll(p => !p.StatusEffects.Contains(PlayerStatus.Dead)).ToList();
        }

        return availablePlayers;
    }
}
