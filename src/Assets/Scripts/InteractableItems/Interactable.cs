/*
 * Base class for everything players can take items from, put items into or act on, plus a shared
 * highlight that tints the object's materials. Base colors are cached on the first FixedUpdate,
 * and SetHighLight adds the manager's highlight color to them. Every FixedUpdate clears the tint
 * again, so an object stays highlighted only while something keeps calling SetHighLight between
 * physics steps.
 */
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    [Header("Interactable debug info")]
    public Item ownedItem;
    Material[] materialsForObject;
    private InGameManager manager;
    private Renderer parentRenderer;
    private Renderer[] childrenRenderers;
    private Color[] colors;
    public bool highlighted;
    private bool colorsManaged;

    public abstract Item Get();

    public abstract bool Place(Item given);

    public abstract bool DoAction(GameObject player);
    /// <summary>
    /// Caches the materials and base colors of this object's own renderer or, if it has none, of
    /// all its child renderers. Materials without a _Color property are recorded as black. Reading
    /// Renderer.material gives each renderer its own material instance, so tinting it does not
    /// change other objects that share the material.
    /// </summary>
    public void ColorManagement()
    {
        parentRenderer = this.GetComponent<Renderer>();
        if (parentRenderer != null)
        {
            materialsForObject = new Material[1];
            materialsForObject[0] = parentRenderer.material;
            colors = new Color[1];
            colors[0] = materialsForObject[0].HasProperty("_Color") ? materialsForObject[0].color : Color.black;
        }
        else
        {
            childrenRenderers = this.GetComponentsInChildren<Renderer>();
            if (childrenRenderers != null)
            {
                materialsForObject = new Material[childrenRenderers.Length];
                colors = new Color[childrenRenderers.Length];
                for (int i = 0; i < childrenRenderers.Length; ++i)
                {
                    materialsForObject[i] = childrenRenderers[i].material;
                    colors[i] = childrenRenderers[i].material.HasProperty("_Color") ? childrenRenderers[i].material.color : Color.black;
                }
            }
        }
    }

    private void Start()
    {
        manager = InGameManager.Instance;
    }
    private void FixedUpdate()
    {
        // Colors are cached lazily on the first physics step rather than in Start.
        if(!colorsManaged)
        {
            ColorManagement();
            colorsManaged = true;
        }      
        if (highlighted)
        {
            UnsetHighLight();
        }
    }
    /// <summary>
    /// Tints by adding to the cached color. For example, base (0.5, 0.2, 0.2) plus highlight (0.3,
    /// 0.3, 0) gives (0.8, 0.5, 0.2). Nothing happens if the object is already highlighted, so
    /// repeated calls within one step don't stack.
    /// </summary>
    public virtual void SetHighLight(Item playerHeldItem)
    {
        if (!highlighted)
        {
            if(!manager)
            {
                manager = InGameManager.Instance;
            }
            if (parentRenderer != null)
            {
                if(parentRenderer.material.HasProperty("_Color"))
                {
                    parentRenderer.material.color = colors[0] + manager.highlightMaterial.color;
                }
            }
            else
            {
                // Renderers are fetched again but indexed by the cached color count, so the set of
                // child renderers must match the one ColorManagement cached.
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                if (renderers != null)
                {
                    for (int i = 0; i < colors.Length; ++i)
                    {
                        if(!manager)
                        {
                            print("No ingamemanager ffs");
                        }
                        if (renderers[i].material.HasProperty("_Color"))
                        {
                            renderers[i].material.color = colors[i] + manager.highlightMaterial.color;
                        }
                    }
                }
            }
            highlighted = true;
        }
    }

    public virtual void UnsetHighLight()
    {
        if (highlighted)
        {
            if (parentRenderer != null)
            {
                if (parentRenderer.material.HasProperty("_Color"))
                {
                    parentRenderer.material.color = colors[0];
                }
            }
            else
            {
                if (childrenRenderers != null)
                {
                    for (int i = 0; i < childrenRenderers.Length; ++i)
                    {
                        if(childrenRenderers[i].material.HasProperty("_Color"))
                        {
                            childrenRenderers[i].material.color = colors[i];
                        }
                    }
                }
            }
            highlighted = false;
        }
    }

    /// <summary>
    /// Reads the held item without removing it, unlike Get.
    /// </summary>
    public Item GetItem()
    {
        return ownedItem;
    }

    /// <summary>
    /// No-op by default; subclasses such as the cannon override these to switch themselves off and
    /// on.
    /// </summary>
    public virtual void DisableFunctionality()
    {

    }

    public virtual void EnableFunctionality()
    {

    }
}
