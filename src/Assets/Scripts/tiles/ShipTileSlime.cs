/*
 * A tile that plays a slime sound when a player enters its trigger and applies a player effect on
 * every physics step the player stays inside. When slimeDisappears is set, it asks the parent
 * ShipTileManager to turn this grid cell into revertTo once it has lived timeToLive seconds.
 */
using UnityEngine;


public class ShipTileSlime : ShipTile
{
    [Header("Slime effect")]
    [SerializeField]
    private PlayerEffect slimeTileEffect;

    [Header("Auto repair proprieties")]
    [SerializeField]
    private bool slimeDisappears;

    [SerializeField]
    private float timeToLive = 20f;

    [SerializeField]
    private Tiles revertTo;

    private SoundManager soundManager;
    private AudioSource audioSource;
    private float age;
  
    protected override void Start()
    {
        base.Start();
        
        soundManager = SoundManager.Instance;
    }

    private void Update()
    {
        if (slimeDisappears)
        {
            age += Time.deltaTime;
            // Age grows only while slimeDisappears is true, so with timeToLive 20 the refresh
            // fires on the first frame after 20 accumulated seconds.
            if (age > timeToLive)
            {
                GetComponentInParent<ShipTileManager>().RefreshTile(row, column, revertTo);
            }
        }
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            soundManager.PlaySoundAtGameObject("Slime", gameObject, false);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // A handler is fetched and applied on every stay callback, so the effect is applied
            // repeatedly for as long as a Player-tagged collider stays in the trigger.
            EffectHandler handler = EffectHandlerFactory.Instance.GetHandler(slimeTileEffect, other.gameObject);
            handler.ApplyEffect();
        }
    }

    private void OnTriggerExit(Collider other)
    {
    }
}
