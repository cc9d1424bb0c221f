using System.Collections.Generic;
using UnityEngine;

public class PlayerParticles : MonoBehaviour
{
    public Dictionary<ParticleType, ParticleSystem> EffectParticles { get; set; }
    public float minSpeed;
    public GameObject particleSpawnPoint;
    public GameObject effectSpawnPoint;
    public float decayTime = 2f;
    public ParticleType defaultMovementParticles = ParticleType.playerParticles;

    private ParticleSystemManager psManager;
    private ParticleSystem movementParticles;
    private Dictionary<ParticleType, int> numberOfTimesAdded;
    private ParticleSystem.MinMaxCurve movementEmissionRate;
    private Rigidbody rigidBody;

    /// <summary>
    /// Movement particles are created with zero emission and only emit once PlayMovementEffects
    /// sees enough speed.
    /// </summary>
    private void Awake()
    {
        // Get references
        rigidBody = GetComponent<Rigidbody>();

        psManager = ParticleSystemManager.GetInstance();
        if (psManager == null)
        {
            Debug.LogError("No particle manager in the scene!");
        }

        // Get the particles we're using for movement
        movementParticles = psManager.MakeParticles(defaultMovementParticles, particleSpawnPoint.transform);
        if (movementParticles == null)
        {
            Debug.Log("Can't instantiate movement particles!");
        }

        // Initialize stuff
        EffectParticles = new Dictionary<ParticleType, ParticleSystem>();
        numberOfTimesAdded = new Dictionary<ParticleType, int>();
        movementParticles.transform.SetParent(particleSpawnPoint.transform);
        // Captures the prefab's rate before it is zeroed, so the rate can be restored while
        // moving.
        movementEmissionRate = movementParticles.emission.rateOverTime;
        psManager.SetEmissionRate(movementParticles, 0);
        // Particles simulate in the parent's space, so they move with the parent instead of
        // staying in world space.
        psManager.SetCustomSimulationSpace(movementParticles, transform.parent);
    }

    /// <summary>
    /// Change whether or not to play movement particles after every physics tick
    /// </summary>
    public void PlayMovementEffects()
    {
        // Only horizontal speed counts; vertical motion is ignored. For example, a velocity of (3,
        // 10, 4) gives 5.
        if (new Vector2(rigidBody.velocity.x, rigidBody.velocity.z).magnitude > minSpeed)
        {
            psManager.SetEmissionRate(movementParticles, movementEmissionRate);
        }
        else
        {
            psManager.SetEmissionRate(movementParticles, 0);
        }
    }

    /// <summary>
    /// Create a new effect particle system
    /// </summary>
    /// <param name="effectType">Type of particle effect to create</param>
    /// <param name="duration">Duration of particle effect</param>
    public void AddNewEffectParticle(ParticleType effectType, float duration = 0f)
    {
        // Effects are reference counted: repeat adds bump a counter, and each add needs a matching
        // DestroyEffectParticles call. buffEffect never creates a system here.
        if (!EffectParticles.ContainsKey(effectType) && effectType != ParticleType.buffEffect)
        {
            var particles = ParticleSystemManager.GetInstance().MakeParticles(effectType, effectSpawnPoint.transform, duration);
            particles.transform.SetParent(effectSpawnPoint.transform);
            EffectParticles.Add(effectType, particles);
            numberOfTimesAdded.Add(effectType, 1);
        }
        else if (EffectParticles.ContainsKey(effectType))
        {
            numberOfTimesAdded[effectType]++;
        }
    }

    /// <summary>
    /// Create a new effect particle system with offset
    /// </summary>
    /// <param name="effectType">Type of particle effect to create</param>
    /// <param name="offset">Offset</param>
    /// <param name="duration">Duration of particle effect</param>
    public void AddNewEffectParticle(ParticleType effectType, Vector3 offset, float duration = 0f)
    {
        if (!EffectParticles.ContainsKey(effectType))
        {
            if (effectType != ParticleType.buffEffect)
            {
                var particles = ParticleSystemManager.GetInstance().MakeParticles(effectType, effectSpawnPoint.transform, offset, duration);
                particles.transform.SetParent(effectSpawnPoint.transform);
                EffectParticles.Add(effectType, particles);
                numberOfTimesAdded.Add(effectType, 1);
            }
        }
        else
        {
            numberOfTimesAdded[effectType]++;
        }
    }

    /// <summary>
    /// Destroy an effect particle
    /// </summary>
    /// <param name="effectParticles">particle type to destroy</param>
    public void DestroyEffectParticles(ParticleType effectParticles)
    {
        if (EffectParticles.ContainsKey(effectParticles))
        {
            // The system is destroyed only when the last holder releases it. Types that were never
            // added are ignored.
            numberOfTimesAdded[effectParticles]--;
            if (numberOfTimesAdded[effectParticles] > 0)
            {
                return;
            }

            Destroy(EffectParticles[effectParticles].gameObject);
            EffectParticles.Remove(effectParticles);
            numberOfTimesAdded.Remove(effectParticles);
        }
    }

    /// <summary>
    /// Change the movement particles attached to the player in the scene
    /// </summary>
    /// <param name="newMovementParticles">New particles to set</param>
    public void ChangeMovementParticles(ParticleType newMovementParticles)
    {
        // Emission stops and destruction waits decayTime, so the old system's live particles fade
        // out instead of vanishing.
        psManager.SetEmissionRate(movementParticles, 0);
        Destroy(movementParticles.gameObject, decayTime);

        movementParticles = psManager.MakeParticles(newMovementParticles, particleSpawnPoint.transform);
        movementParticles.transform.SetParent(particleSpawnPoint.transform);
        // The new system starts at zero emission like in Awake; its own rate is stored for
        // PlayMovementEffects.
        movementEmissionRate = movementParticles.emission.rateOverTime;
        psManager.SetEmissionRate(movementParticles, 0);
        psManager.SetCustomSimulationSpace(movementParticles, transform.parent);
    }
}
