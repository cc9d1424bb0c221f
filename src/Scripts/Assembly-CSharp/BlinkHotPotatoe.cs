/*
 * Flashes a mesh between its original colour and red while the HotPotato event is active. On a
 * cannon it only flashes while the owned item is named "HotPotatoItem", and it uses the second
 * material. The event's blink rate picks how many seconds each fade takes. When blinking is not
 * allowed, the colour fades back to the original.
 */
using UnityEngine;

public class BlinkHotPotatoe : MonoBehaviour
{
    /// <summary>
    /// This array and blinkRates are read in parallel and need the same length. Thresholds are
    /// percentages from 0 to 100, compared against the blink rate as a fraction.
    /// </summary>
    public float[] blinkTimePercentages;
    public float[] blinkRates;
    private float blinkRate;
    private bool black;
    private float defaultRed;
    private float transition;
    /// <summary>
    /// Colours are stored as RGBA vectors, so Vector4.Lerp blends all four channels; red keeps the
    /// original alpha.
    /// </summary>
    private Vector4 defaultColorMaterial;
    private Vector4 redColorMaterial;
    private float speed;
    private bool canBlink;
    private HotPotato potatoEvent;
    private bool isCannon;

    private void Awake()
    {
        potatoEvent = FindObjectOfType<HotPotato>();
        speed = 3;
        if (GetComponentInParent<CannonScript>() != null)
        {
            isCannon = true;
            // A cannon mesh needs at least two materials for index 1.
            defaultRed = GetComponent<MeshRenderer>().materials[1].color.r;
            defaultColorMaterial = new Vector4(defaultRed, GetComponent<MeshRenderer>().materials[1].color.g,
                GetComponent<MeshRenderer>().materials[1].color.b,
                GetComponent<MeshRenderer>().materials[1].color.a);
            redColorMaterial = new Vector4(1, 0, 0, GetComponent<MeshRenderer>().materials[1].color.a);
        }
        else
        {
            defaultRed = GetComponent<MeshRenderer>().material.color.r;
            defaultColorMaterial = new Vector4(defaultRed, GetComponent<MeshRenderer>().material.color.g,
                GetComponent<MeshRenderer>().material.color.b, GetComponent<MeshRenderer>().material.color.a);
            redColorMaterial = new Vector4(1, 0, 0, GetComponent<MeshRenderer>().material.color.a);
        }
    }

    private void FixedUpdate()
    {
        canBlink = false;
        if (potatoEvent != null && potatoEvent.eventActive)
        {
            canBlink = true;
            if (isCannon)
            {
                if (GetComponentInParent<CannonScript>().ownedItem == null ||
                    GetComponentInParent<CannonScript>().ownedItem.itemName != "HotPotatoItem")
                {
                    canBlink = false;
                }
            }
            
        }

        if (canBlink)
        {
            blinkRate = potatoEvent.GetPotatoBlinkRate();
            // The loop never breaks, so the last matching threshold wins. For example, thresholds
            // {50, 20}, rates {2, 1} and blink rate 0.1 match both, giving speed 1. With no match,
            // speed keeps its previous value, which starts at 3.
            for (int i = 0; i < blinkTimePercentages.Length; i++)
            {
                if (blinkRate <= blinkTimePercentages[i] / 100.0f)
                {
                    speed = blinkRates[i];
                }
            }

            // ChangeColor clamps transition to exactly 1, so this equality works. Each flip costs
            // one step with no colour change.
            if (transition == 1)
            {
                black = !black;
                transition = 0;
            }
            else
            {
                if (black)
                {
                    ChangeColor(redColorMaterial, defaultColorMaterial);
                }
                else
                {
                    ChangeColor(defaultColorMaterial, redColorMaterial);
                }
            }
        }
        else
        {
            if (isCannon)
            {
                // Keeps blending from red to the original until the red channel matches the cached
                // value; if transition is already 1, this takes one step.
                if (GetComponent<MeshRenderer>().materials[1].color.r != defaultRed)
                {
                    ChangeColor(redColorMaterial, defaultColorMaterial);
                }
            }
            else
            {
                if (GetComponent<MeshRenderer>().material.color.r != defaultRed)
                {
                    ChangeColor(redColorMaterial, defaultColorMaterial);
                }
            }
        }
    }

    /// <summary>
    /// Applies the blend at the current transition and then advances it by deltaTime / speed. For
    /// example, speed 3 with a fixed step of 0.02 adds about 0.0067 per call, so one fade lasts
    /// about 3 seconds.
    /// </summary>
    public void ChangeColor(Vector4 fromColor, Vector4 toColor)
    {
        
        Vector4 lerpedColor = Vector4.Lerp(fromColor, toColor, transition);
        if (isCannon)
        {
            GetComponent<MeshRenderer>().materials[1].color = new Color(lerpedColor.x, lerpedColor.y, lerpedColor.z, lerpedColor.w);
        }
        else
        {
            GetComponent<MeshRenderer>().material.color = new Color(lerpedColor.x, lerpedColor.y, lerpedColor.z, lerpedColor.w);
        }

        if (transition < 1 - Time.deltaTime / speed)
        {
            transition += Time.deltaTime / speed;
        }
        else
        {
            transition = 1;
        }
    }
}
