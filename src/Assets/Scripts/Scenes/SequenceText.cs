/*
 * Plays a staggered wave across the Animators found in the children, starting from the last one
 * found. It cancels the wave by reactivating those objects and sending each the Active trigger.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SequenceText : MonoBehaviour
{
    private List<Animator> animators;
    private bool doAnimation;

    void Awake()
    {
        doAnimation = false;
        animators = new List<Animator>(GetComponentsInChildren<Animator>());
        animators.Reverse();
    }

    public void WavyAnimation(bool value)
    {
        doAnimation = value;
        if (value == true)
        {
            StartCoroutine(DoAnimation());
        }
        else
        {
            foreach (Animator a in animators)
            {
                a.gameObject.SetActive(true);
            }
            // Stopping coroutines before sending Active keeps a running wave from firing more
            // triggers afterwards.
            StopAllCoroutines();
            StopAnimation();
        }
    }
    IEnumerator DoAnimation()
    {
        int i = animators.Count;
        yield return new WaitForSeconds(1.5f);
        foreach (Animator animator in animators)
        {
            animator.SetTrigger("DoAnimination");
            // The gaps shrink as the wave proceeds: with four animators they are 0.2, 0.15, 0.1
            // and 0.05 seconds.
            yield return new WaitForSeconds(0.05f * i);
            i--;
        }
    }
    public void StopAnimation()
    {
        foreach (Animator animator in animators)
        {
            animator.SetTrigger("Active");
        }
        
    }
}
