using UnityEngine;

public class MastTransparent : MonoBehaviour {

    public GameObject mast;
    private int nr;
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
        nr = 0;
	}
	
	void OnTriggerEnter (Collider other)
    {
		if(other.tag =="Player")
        {
            if (nr == 0)
            {
                SetMaterialTransparent();
                isTriggered = true;
            }
            nr++;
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
            nr--; 
        }
    }

    // Update is called once per frame
    void Update() {
        if (isTriggered && nr == 0)
        {
            SetMaterialOpaque();
        }
    }
}
