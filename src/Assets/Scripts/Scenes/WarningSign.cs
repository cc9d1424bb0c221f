/*
 * Spawns an animated warning sign under the in-game UI panel and pins it to a screen point offset
 * from this object. SetValue feeds a value to its animator's speed, and StartAnimation and
 * StopAnimation fire its ready and done triggers.
 */
using UnityEngine;


public class WarningSign : MonoBehaviour
{
    public Transform warningSign;
    Transform target;
    float maxCooldown;
    Animator animator;
    float value;
    bool animationStarted;
    public float posX = -0.5f;
    public float posY = -1.4f;
    // Use this for initialization 
    void Start()
    {
        animationStarted = false;
        target = Instantiate(warningSign, InGameManager.Instance.panelUi.transform);
        animator = target.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
       
        if (gameObject.activeSelf)
            target.transform.position = Camera.main.WorldToScreenPoint(this.transform.position + Vector3.up * posY + Vector3.right * posX);
    }

    public void SetMaxCooldown(float value)
    {
        maxCooldown = value;
    }
    public void SetValue(float value)
    {
        this.value = value;
        // At 0.35 or below the animator keeps its previous speed.
        if (value > 0.35f)
        {
            animator.SetFloat("speed", value);
         
        }
        // && binds tighter than ||, so a started animation stops when the value passes 0.98 or is
        // exactly zero.
        if (value > 0.98f && animationStarted == true || value == 0.0f && animationStarted == true)
        {
            StopAnimation();
        }
    }
    public void StartAnimation()
    {
        animationStarted = true;
        animator.SetTrigger("ready");
    }
    public void StopAnimation()
    {
        animationStarted = false;
        animator.SetTrigger("done");
        // Resets speed so a later start does not reuse the old rate.
        animator.SetFloat("speed", 0);
    }
}
