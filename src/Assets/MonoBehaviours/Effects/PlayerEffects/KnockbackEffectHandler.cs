/*
 * Extends the stun with a physical knockdown. The player's Rigidbody is made kinematic and the
 * flattening animation plays until removal restores both.
 */
using UnityEngine;

public class KnockbackEffectHandler : StunEffectHandler
{
    private KnockbackEffect effect;

    public KnockbackEffectHandler(Effect e, GameObject target) : base(e, target)
    {
        effect = e as KnockbackEffect;
    }

    protected override void OnApplyEffect()
    {

        player.GetComponent<Rigidbody>().isKinematic = true;
        player.GetComponent<Animator>().SetBool("helped", false);
        player.FlatteningAnimation(true);

        if (player.heldObj != null)
        {
            player.DropObject();
        }

        // Called last, so the stun's lockout, prompt and status come after the physics and
        // animation changes.
        base.OnApplyEffect();
    }

    protected override void OnRemoveEffect()
    {
        player.GetComponent<Rigidbody>().isKinematic = false;
        player.FlatteningAnimation(false);

        base.OnRemoveEffect();
    }
}
