using UnityEngine;

/// <summary>
/// EffectHandler is for managing the longevity and existence of effects.
/// The EffectHandler is also responsible for determining what should happen
/// when the effect is applied, refreshed, or removed.
/// </summary>
public abstract class EffectHandler
{
    public GameObject Target { get; set; }
    public string name;
    protected float remainingTime;
    protected bool isFinished = false;
    private Effect effect;

    public bool IsFinished => isFinished;
    public Effect Effect => effect;

    public EffectHandler(Effect effect, GameObject target)
    {
        this.effect = effect;
        this.remainingTime = effect.duration;
        this.Target = target;
        this.name = effect.name + "Handler";
    }
    
    public virtual void ApplyEffect()
    {
        bool isNew = true;
        if (effect.duration > 0)
        {
            isNew = BuffManager.Instance.RegisterEffect(this);
        }

        if (isNew)
        {
            OnApplyEffect();
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlaySoundAtPoint(effect.soundClipName, Target.transform.position, effect.soundVolume);
        }
    }


    public virtual void RemoveEffect()
    {
        isFinished = true;
        OnRemoveEffect();
    }

    public virtual void Tick(float deltaTime)
    {
        remainingTime -= deltaTime;
        OnEffectTick(deltaTime);
        if (remainingTime <= 0f)
        {
            RemoveEffect();
        }
    }

    public virtual void Refresh()
    {
        remainingTime = effect.duration;
        OnEffectRefresh();
    }

    /// <summary>
    /// What to do when an effect is set to be removed
    /// </summary>
    protected virtual void OnRemoveEffect()
    { }

    /// <summary>
    /// Called on every cycle of effect ticking
    /// </summary>
    protected virtual void OnEffectTick(float deltaTime)
    { }

    /// <summary>
    /// Called when an effect that's already being tracked gets reapplied
    /// </summary>
    protected virtual void OnEffectRefresh()
    { }

    /// <summary>
    /// What to do when the effect is applied to the target.
    /// </summary>
    protected abstract void OnApplyEffect();

    public override bool Equals(object other)
    {
        if (!(other is EffectHandler))
            return false;
        EffectHandler otherT = other as EffectHandler;
        return effect.Equals(otherT.effect) && Target.Equals(otherT.Target);
    }
    
    public override int GetHashCode()
    {
        return effect.GetHashCode() ^ Target.GetHashCode();
    }
}
