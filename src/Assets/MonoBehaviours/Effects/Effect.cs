using UnityEngine;

/// <summary>
/// The effect ScriptableObject is an object that contains data relevant to an Effect becoming active.
/// </summary>
public abstract class Effect : ScriptableObject
{
    [Header("Duration")]
    [Tooltip("Duration should be set to zero for one-time effects")]
    public float duration = 0;
    [Header("Damage")]
    public int damage = 0;
    [Header("VFX")]
    public ParticleType effectParticles;
    public float particlesDuration = 5f;
    [Header("SFX")]
    public string soundClipName = string.Empty;
    [Range(0f, 1f)]
    public float soundVolume = .5f;
}
