/*
 * Disables the target Interactable's functionality when applied and enables it again on removal.
 * The component is looked up once, at construction.
 */
using UnityEngine;

public class StationEffectHandler : EffectHandler
{
    private Interactable interactable;
    public StationEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        interactable = target.GetComponent<Interactable>();
    }

    protected override void OnApplyEffect()
    {
        interactable.DisableFunctionality();
    }

    protected override void OnRemoveEffect()
    {
        interactable.EnableFunctionality();
    }
}
