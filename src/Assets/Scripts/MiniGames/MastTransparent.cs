/*
 * Makes a mast see-through while players stand in its trigger zone. Entering players are counted,
 * and the first one swaps the mast's materials to the transparent set. Update puts the default
 * materials back whenever the count is zero, once the zone has been entered at least once.
 */
using UnityEngine;

public class MastTransparent : MonoBehaviour {

    public GameObject mast;
    private int playersInside;
    private bool isTriggered;
    public Material[] materialTransparent;
    public Material[] materialDefault;
    public float transparentAlpha;
    public float lerpTransparentTime;
    private float lerpStart;
    private bool transparent;
    private bool opaque;

	// Use this for initialization
	void Start ()
    {
        playersInside = 0;
	}
	
	void OnTriggerEnter (Collider other)
    {
		if(other.tag =="Player")
        {
            // Only the first player swaps the materials; later players just add to the count.
            if (playersInside == 0)
            {
                SetMaterialTransparent();
                isTriggered = true;
            }
            playersInside++;
        }
	}

    private void SetMaterialTransparent()
    {
        Renderer materialRenderer = mast.GetComponent<Renderer>();
        materialRenderer.materials = materialTransparent;
    }

    private void SetMaterialOpaque()
    {
        Renderer materialRenderer = mast.GetComponent<Renderer>();
        materialRenderer.materials = materialDefault;
    }

    void OnTriggerExit(Collider other)
    { 
        if(other.tag == "Player")
        {
            playersInside--; 
        }
    }

    // Update is called once per frame
    void Update() {
        // Runs every frame while the zone is empty and reapplies the default materials each time.
        if (isTriggered && playersInside == 0)
        {
            SetMaterialOpaque();
        }
    }
}
